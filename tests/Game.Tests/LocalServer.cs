/*
 * Runs a small HTTP server on the loopback address for tests. The constructor picks a free port,
 * starts listening and launches a background loop. For each incoming request, the loop builds a
 * Request record, queues it in Requests and writes back whatever Reply returns. Tests read
 * Requests to see what a client sent and set Reply to script the answers. Dispose closes the
 * listener, which ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>An HTTP listener on 127.0.0.1 that records each request and answers through <see cref="Reply"/>.</summary>
    public sealed class LocalServer : IDisposable
    {
        public sealed record Request(string Method, string PathAndQuery, string Cookie, string ContentType, string Body)
        {
            /// <summary>
            /// With an empty body the trailing space is trimmed, so a GET to /a?b=1 prints as "GET
            /// /a?b=1".
            /// </summary>
            public override string ToString() => $"{Method} {PathAndQuery} {Body}".TrimEnd();
        }

        private readonly HttpListener listener = new HttpListener();
        public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
        public Func<Request, (int status, byte[] body)> Reply = _ => (200, Encoding.UTF8.GetBytes("ok"));
        public string Url { get; }

        public LocalServer()
        {
            // Binding port 0 lets the system choose a free port; the probe is stopped at once so
            // the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>A server that answers each request with the text <paramref name="answer"/> gives.</summary>
        public LocalServer(Func<Request, string> answer) : this() => Reply = r => (200, Encoding.UTF8.GetBytes(answer(r) ?? ""));

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // A failed wait, such as after Dispose has closed the listener, ends the loop
                // instead of throwing on a background task.
                try { context = await listener.GetContextAsync(); } catch { return; }
                var r = context.Request;
                var request = new Request(r.HttpMethod, r.Url.PathAndQuery, r.Headers["Cookie"], r.ContentType,
                    new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd());
                Requests.Enqueue(request);
                // Reply runs on the listener's background task, not on the game loop, so a test's
                // delegate is called from another thread.
                var (status, body) = Reply(request);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
