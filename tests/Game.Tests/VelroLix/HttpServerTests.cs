/*
 * Checks the HTTP client against a local server that records each request. GET, POST and PUT reach
 * the configured host with their parameters, cookie, multipart fields and body. GET and POST retry
 * for up to three attempts, while PUT makes one and ends without an error. Await runs frames until
 * the observable yields or fails, and rethrows any failure.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Start;
using UniRx;
using VelroLix;
using Xunit;

namespace Game.Tests.VelroLix
{
    public class HttpServerTests : EngineTest
    {
        private readonly LocalServer server = new LocalServer();
        public override void Dispose() { server.Dispose(); base.Dispose(); }

        private T Await<T>(IObservable<T> observable)
        {
            T result = default; Exception error = null; var done = false;
            observable.Subscribe(v => { result = v; done = true; }, e => { error = e; done = true; });
            RunUntil(() => done);
            if (error != null) throw error;
            return result;
        }

        [Fact]
        public void GetPostAndPutReachTheHostWithTheirParametersAndCookie()
        {
            // Points the HttpHost setting at the local server, so relative paths from FormatUrl
            // resolve to it.
            server.PointHostsHere();
            server.Reply = r => (200, Encoding.UTF8.GetBytes(r.Method + " answered"));
            IHttpServer http = SceneBuilder.Asset<HttpServer>();

            Assert.Equal("GET answered", Await(http.GetRequestStringObservable("game.php".FormatUrl().AddRnd(), "sid=42")));
            var form = NetworkExtensions.NewParameters().AddRnd().AddFlTimeStamp().AddParam("nick", "Ann")
                .AddParam("shot", new NetworkExtensions.PostFieldData(new byte[] { 1, 2, 3 }, "shot.png", "image/png"));
            Assert.Equal("POST answered", Await(http.PostRequestStringObservable("bug.php".FormatUrl(), form)));
            Assert.Equal("PUT answered", Await(http.PutRequestStringObservable("locsave.php".FormatUrl(), Encoding.UTF8.GetBytes("map"), "editor=1")));

            var requests = server.Requests.ToArray();
            Assert.Matches(@"^/game\.php\?rnd=\S+$", requests[0].PathAndQuery);
            // The second argument of a GET arrives as the request's Cookie header.
            Assert.Equal("sid=42", requests[0].Cookie);
            Assert.StartsWith("multipart/form-data", requests[1].ContentType);
            Assert.Contains("name=\"nick\"", requests[1].Body);
            Assert.Contains("filename=\"shot.png\"", requests[1].Body);
            var stamp = long.Parse(Regex.Match(requests[1].Body, @"fl_request_timestamp""[\s\S]*?\r\n\r\n(\d+)").Groups[1].Value);
            // The form's timestamp field must be Unix seconds within the last minute.
            Assert.InRange(stamp, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.Equal(("PUT", "map", "editor=1"), (requests[2].Method, requests[2].Body, requests[2].Cookie));
        }

        [Fact]
        public void GetAndPostTryThreeTimesBeforeFailingWhilePutTriesOnceAndFailsQuietly()
        {
            var failures = 2;
            // Two 500 replies come before success, so the GET succeeds on its third attempt and
            // three requests are recorded.
            server.Reply = _ => failures-- > 0 ? (500, new byte[0]) : (200, new byte[] { 7 });
            IHttpServer http = SceneBuilder.Asset<HttpServer>();
            Assert.Equal(new byte[] { 7 }, Await(http.GetRequestBytesObservable(server.Url + "a")));
            Assert.Equal(3, server.Requests.Count);

            // Three failures use up all three POST attempts, adding three requests to make six,
            // and the POST fails with ApplicationException.
            failures = 3;
            Assert.Throws<ApplicationException>(() => Await(http.PostRequestBytesObservable(server.Url + "b")));
            Assert.Equal(6, server.Requests.Count);

            failures = 3;
            var done = false;
            byte[] put = new byte[0];
            // The PUT stops after one request. Its result carries null data, and the observable
            // completes instead of raising an error.
            NetworkExtensions.PutRequest(server.Url + "c", new byte[] { 1 }).Subscribe(r => put = r.Data, _ => { }, () => done = true);
            RunUntil(() => done);
            Assert.Null(put);
            Assert.Equal(7, server.Requests.Count);
        }
    }
}
