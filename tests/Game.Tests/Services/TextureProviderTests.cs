/*
 * An HttpListener on a free port serves a PNG with the ETag "v1", and answers 304 with no body
 * when a request carries that ETag. The texture provider is taken from the Preloader scene and
 * loads the image three times. Loading the same URL twice must go through the ETag cache, and a
 * changed cache breaker must bring a full download.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Prividex.Code.Common.Interfaces;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Services
{
    public class TextureProviderTests : EngineTest
    {
        /// <summary>
        /// A PNG image, which the test expects to load as 1 by 1 pixels.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        [Fact]
        public void ProviderLoadsAPngAndReloadsItFromTheETagCacheUntilTheCacheBreakerChanges()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var served = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Serves on a background thread and logs each query with its status. The lock is there
            // because the test thread reads the same list.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    // A request counts as cached only if its If-None-Match header is exactly "v1"
                    // in quotes.
                    var cached = context.Request.Headers["If-None-Match"] == "\"v1\"";
                    lock (served) served.Add(context.Request.Url.Query + (cached ? " 304" : " 200"));
                    context.Response.StatusCode = cached ? 304 : 200;
                    context.Response.AddHeader("ETag", "\"v1\"");
                    if (!cached) context.Response.OutputStream.Write(Png);
                    context.Response.Close();
                }
            });
            // Loading the Preloader scene and running three frames is what gets the texture
            // provider registered.
            Boot.RegisterScenes();
            SceneManager.LoadScene("Preloader");
            Frames(3);
            var provider = Boot.Registry.Ask<ITextureProvider>();
            // The random name keeps this URL out of any earlier cache entry.
            var url = $"http://127.0.0.1:{port}/icons/{Guid.NewGuid():N}.png?cb=";
            Texture2D Load(string cacheBreaker)
            {
                Texture2D texture = null;
                provider.GetRemoteTextureAsync(url + cacheBreaker, loaded => texture = loaded);
                RunUntil(() => texture != null);
                return texture;
            }

            try
            {
                // The second cb=1 load gets a 304 and still yields a full texture from the cache.
                // cb=2 is a new URL, so it is served with a 200.
                Assert.All(new[] { Load("1"), Load("1"), Load("2") }, texture => Assert.Equal((1, 1), (texture.width, texture.height)));
            }
            finally { listener.Stop(); }
            Assert.Equal(new[] { "?cb=1 200", "?cb=1 304", "?cb=2 200" }, served);
        }
    }
}
