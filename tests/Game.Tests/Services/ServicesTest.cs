using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Start;
using UnityEngine.Engine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Services
{
    /// <summary>Loads the "Services" scene as SystemController does, with the registry the boot makes.</summary>
    public abstract class ServicesTest : EngineTest
    {
        protected ServicesTest() => LoadServices();

        protected static void LoadServices()
        {
            Boot.RegisterScenes();
            SceneBuilder.Asset<MainConvergence>(("convergence", Boot.Registry));
            SceneManager.LoadScene("Services");
            Frames(1);
        }

        protected static T Ask<T>() => Boot.Registry.Ask<T>();

        protected static void Click(string path)
        {
            EngineLoop.Command("click " + path);
            Frames(1);
        }
    }

    /// <summary>A stand-in for a module of the other half (or of a later part): records calls, answers from a table.</summary>
    public class Fake : DispatchProxy
    {
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, object> Returns = new Dictionary<string, object>();

        public static T Of<T>(out Fake fake, params (string member, object value)[] returns)
        {
            var proxy = Create<T, Fake>();
            fake = (Fake)(object)proxy;
            foreach (var (member, value) in returns) fake.Returns[member] = value;
            Boot.Registry.Register(proxy);
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (Calls) Calls.Add(method.Name);
            if (Returns.TryGetValue(method.Name, out var value)) return value;
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>An HTTP server on 127.0.0.1 for one test: answers each request from a function, records "METHOD path?query body".</summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public string Url { get; }

        public LocalServer(Func<HttpListenerRequest, string> answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(Serve, null);

            void Serve(IAsyncResult result)
            {
                HttpListenerContext context;
                try { context = listener.EndGetContext(result); listener.BeginGetContext(Serve, null); }
                catch (Exception) { return; }
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                Requests.Enqueue($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} {body}".TrimEnd());
                var bytes = System.Text.Encoding.UTF8.GetBytes(answer(context.Request) ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
