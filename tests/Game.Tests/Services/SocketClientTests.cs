/*
 * A client controller starts connecting to a free port before anything listens there, keeps
 * retrying, and is then reached by a local web-socket server. The server splits its reply across
 * two socket messages. The client must reassemble the length-prefixed packets and raise each one
 * on the engine's update thread. The collected connection states and their timestamps show the
 * retry interval and the final Connected state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.AbstractClient;
using Prividex.Code.Modules.WebSocket;
using Start;
using UnityEngine;
using UnityEngine.Events;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;
using MyUpdateRegistry = com.rensavik.Unity.MyUpdate.MyUpdateRegistry;

namespace Game.Tests.Services
{
    public class TestClient : AbstractClientController
    {
        /// <summary>
        /// Wraps the protected ConnectAndMaintain with the ws scheme and the loopback host.
        /// </summary>
        public void Connect(int port) => ConnectAndMaintain("ws", "127.0.0.1", port);
    }

    /// <summary>Answers a message with it and "cde", each framed by a 2-byte length, split across two web-socket messages.</summary>
    public class FramingServer : WebSocketBehavior
    {
        protected override void OnMessage(MessageEventArgs e)
        {
            // For "hi" the reply is 2,0,'h','i' followed by 3,0,'c','d','e', nine bytes in all.
            // The length is little-endian with a high byte of 0, so each payload must stay under
            // 256 bytes.
            var reply = new byte[] { (byte)e.RawData.Length, 0 }.Concat(e.RawData).Concat(new byte[] { 3, 0, 99, 100, 101 }).ToArray();
            // The first message carries only the length and 'h', so the client has to hold partial
            // data until the rest arrives.
            Send(reply.Take(3).ToArray());
            Send(reply.Skip(3).ToArray());
        }
    }

    public class SocketClientTests : EngineTest
    {
        [Fact]
        public void ClientRetriesEverySecondUntilTheServerIsUpThenSendsAndGetsWholePacketsOnTheUpdateLoop()
        {
            // Binding to port 0 and releasing it yields a free port on which no server listens
            // yet.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var registry = SceneBuilder.Asset<Convergence>();
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", ("convergence", registry), ("doAfterAwake", new UnityEvent()));
            var socket = new GameObject("Socket");
            // The object stays inactive while its components are added, because Unity runs Awake
            // only on activation. The facade therefore has its registry before it starts.
            socket.SetActive(false);
            socket.AddComponent<BattleSocketDataFragmentsProcessor>();
            SceneBuilder.Set(socket.AddComponent<WebSocketFacade>(), "convergenceScriptableObject", registry);
            socket.SetActive(true);
            var client = SceneBuilder.Add<TestClient>("Client", ("socketFacadeGameObject", socket), ("convergence", registry));
            var states = new List<(ClientConnectionState state, DateTime at)>();
            client.OnConnectionStateChangeEvent += state => states.Add((state, DateTime.UtcNow));
            // Any payload raised on a thread other than the test's own gets " off the loop"
            // appended. The exact match at the end therefore shows that delivery happens on the
            // update loop.
            var thread = Environment.CurrentManagedThreadId;
            var payloads = new List<string>();
            client.OnMessageArriveEvent += bytes => payloads.Add(Encoding.ASCII.GetString(bytes) + (Environment.CurrentManagedThreadId == thread ? "" : " off the loop"));
            Frames(1);

            client.Connect(port);
            // Two Connecting states mean the first attempt failed and a retry began, all before
            // the server exists.
            RunUntil(() => states.Count(s => s.state == ClientConnectionState.Connecting) == 2);
            var server = new WebSocketServer(IPAddress.Loopback, port);
            server.AddWebSocketService<FramingServer>("/");
            server.Start();
            try
            {
                RunUntil(() => client.CurrentConnectionState == ClientConnectionState.Connected);
                client.SendBytes(Encoding.ASCII.GetBytes("hi"));
                RunUntil(() => payloads.Count == 2);
            }
            finally { server.Stop(); }

            var tries = states.Where(s => s.state == ClientConnectionState.Connecting).Select(s => s.at).ToList();
            // The gap between the first two attempts must fall between 1 and 1.5 seconds.
            Assert.InRange((tries[1] - tries[0]).TotalSeconds, 1, 1.5);
            Assert.Equal(new[] { ClientConnectionState.Connecting, ClientConnectionState.NotConnected, ClientConnectionState.Connecting },
                states.Take(3).Select(s => s.state));
            Assert.Equal(ClientConnectionState.Connected, states.Last().state);
            Assert.Equal(new[] { "hi", "cde" }, payloads);
        }
    }
}
