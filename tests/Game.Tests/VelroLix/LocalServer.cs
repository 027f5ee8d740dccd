using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Start;
using UnityEngine;
using VelroLix;

namespace Game.Tests.VelroLix
{
    /// <summary>An HTTP listener on 127.0.0.1 that records each request and answers through <see cref="Reply"/>.</summary>
    public sealed class LocalServer : IDisposable
    {
        public sealed record Request(string Method, string PathAndQuery, string Cookie, string ContentType, string Body);

        private readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
        public Func<Request, (int status, byte[] body)> Reply = _ => (200, Encoding.UTF8.GetBytes("ok"));
        public string Url { get; }

        public LocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                var r = context.Request;
                var request = new Request(r.HttpMethod, r.Url.PathAndQuery, r.Headers["Cookie"], r.ContentType,
                    new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd());
                Requests.Enqueue(request);
                var (status, body) = Reply(request);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>The scene's ScriptableObjectsStaticInterface holding the "HttpHost" setting pointed at this server, and more assets.</summary>
        public void PointHostsHere(params ScriptableObject[] more)
        {
            var host = SceneBuilder.Asset<StringValue>(("_defaultState", Url));
            host.name = "HttpHost";
            var all = new ScriptableObject[more.Length + 1];
            all[0] = host;
            more.CopyTo(all, 1);
            SceneBuilder.Add<ScriptableObjectsStaticInterface>("ScriptableObjectsStaticInterface", ("_scriptableObjects", all));
        }

        public void Dispose() => listener.Close();
    }
}
