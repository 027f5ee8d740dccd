/*
 * Plays a sprite sequence whose descriptor and atlases come from fakes registered in a Convergence
 * registry, which a MainConvergence asset points to. DescriptorLoader answers each descriptor
 * request at once with the JSON below and records its options. AtlasFactory makes a 64x32 texture
 * per atlas URL, records cache breakers and counts returned textures. The first test traces the
 * URLs, frame order, timing and release on Stop; the second starts playback on a hidden object and
 * then shows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Abstractions.HttpLoader;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.PvrSequence;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class PvrSequenceTests : EngineTest
    {
        /// <summary>Serves the descriptor; IHttpLoader has no implementation in the build yet.</summary>
        private class DescriptorLoader : IHttpLoader
        {
            public readonly List<GetOptions> Asked = new List<GetOptions>();
            /// <summary>
            /// The success handler runs before Get returns, with no network involved.
            /// </summary>
            public void Get(GetOptions options) { Asked.Add(options); options.successTextHandler(Descriptor); }
            public void Post(string url, Dictionary<string, string> formData, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool allowMultipleAttempts) => throw new NotSupportedException();
            public void Get(string url, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool cacheToMemory, bool allowMultipleAttempts) => throw new NotSupportedException();
            public void Get(string url, HttpTextResponseHandler successHandler, Action<string> errorHandler, bool cacheToMemory, bool allowMultipleAttempts, string cacheBreaker) => throw new NotSupportedException();
        }

        /// <summary>Hands out one texture per atlas URL; the textures factory is another part's.</summary>
        private class AtlasFactory : ITexturesFactory
        {
            public readonly Dictionary<string, Texture2D> Made = new Dictionary<string, Texture2D>();
            public readonly List<string> CacheBreakers = new List<string>();
            /// <summary>
            /// Counts ReturnTextureToFactory calls; Stop is expected to return both atlases.
            /// </summary>
            public int Returned;
            public int GetRemoteTextureAsync(RunData runData)
            {
                CacheBreakers.Add(runData.CacheBreaker);
                // Each atlas URL gets its own texture, sized as the descriptor's 64x32 and handed
                // over before the call returns.
                runData.TextureHandler(Made[runData.Url] = new Texture2D(64, 32));
                // Made.Count serves as the request id: 1, then 2.
                return Made.Count;
            }
            public int GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler) => throw new NotSupportedException();
            public int GetRemoteTextureAsync(string url, Action<Texture2D> textureHandler, string cacheBreaker) => throw new NotSupportedException();
            public void AbortGetTexture(int id) { }
            public void ReturnTextureToFactory(Texture2D texture) => Returned++;
        }

        /// <summary>
        /// Two atlases; a sprite without X starts at 0. Sorted by name, F001 (a0, x 0), F002 (a0, x
        /// 32) and F003 (a1, x 0) give the frame order asserted below.
        /// </summary>
        private const string Descriptor = @"{""Atlases"":[
            {""ImagePath"":""a0.pvr"",""Width"":64,""Height"":32,""Sprites"":[{""Name"":""F002"",""X"":32,""W"":32,""H"":32},{""Name"":""F001"",""W"":32,""H"":32}]},
            {""ImagePath"":""a1.pvr"",""Width"":64,""Height"":32,""Sprites"":[{""Name"":""F003"",""W"":32,""H"":32}]}]}";

        [Fact]
        public void DescriptorAndAtlasesLoadThenFramesPlayInNameOrderAtTheFrameRate()
        {
            var registry = SceneBuilder.Asset<Convergence>();
            SceneBuilder.Asset<MainConvergence>(("convergence", registry));
            var loader = new DescriptorLoader();
            var factory = new AtlasFactory();
            registry.Register(loader);
            registry.Register(factory);
            var renderer = SceneBuilder.Add<SpriteRenderer>("Effect");
            AbstractPvrSequence sequence = SceneBuilder.Add<PvrSpriteSequence>("Sequence", ("spriteRenderer", renderer));
            var frames = new List<(float at, Texture texture, float x)>();
            // Records each frame's time, atlas texture and sprite x offset.
            sequence.OnFrameProcessed += () => frames.Add((Time.time, renderer.sprite.texture, renderer.sprite.rect.x));
            var loops = 0;
            sequence.OnLoopPointReached += () => loops++;

            // At Fps 10 a frame is due every 0.1 s; the cache breaker 7 is expected on the
            // descriptor and on both atlas requests.
            sequence.PlayFromUrl(new AbstractPvrSequence.Parameters { DescriptorUrl = "http://127.0.0.1/fx/seq.json", CacheBreaker = "7", Fps = 10 });
            RunUntil(() => loops == 1);

            Assert.Equal(("http://127.0.0.1/fx/seq.json", "7"), (loader.Asked.Single().urlWithoutCacheBreaker, loader.Asked.Single().cacheBreaker));
            // Atlas image paths resolve against the descriptor URL's folder, in descriptor order.
            Assert.Equal(new[] { "http://127.0.0.1/fx/a0.pvr", "http://127.0.0.1/fx/a1.pvr" }, factory.Made.Keys);
            Assert.Equal(new[] { "7", "7" }, factory.CacheBreakers);
            var a0 = factory.Made["http://127.0.0.1/fx/a0.pvr"];
            Assert.Equal(new[] { (Texture)a0, a0, factory.Made["http://127.0.0.1/fx/a1.pvr"] }, frames.Select(f => f.texture));
            Assert.Equal(new[] { 0f, 32f, 0f }, frames.Select(f => f.x));
            // Each gap between consecutive frames is about 0.1 s, with room up to 0.13 s for
            // frame-time jitter.
            Assert.All(frames.Skip(1).Zip(frames, (next, previous) => next.at - previous.at), gap => Assert.InRange(gap, 0.099f, 0.13f));

            sequence.Stop();
            // Stop clears the renderer's sprite and returns both atlas textures to the factory.
            Assert.Null(renderer.sprite);
            Assert.Equal(2, factory.Returned);
        }

        [Fact]
        public void ASequenceLoadedWhileHiddenStartsAndPlaysOnceShown()
        {
            var registry = SceneBuilder.Asset<Convergence>();
            SceneBuilder.Asset<MainConvergence>(("convergence", registry));
            registry.Register(new DescriptorLoader());
            registry.Register(new AtlasFactory());
            var renderer = SceneBuilder.Add<SpriteRenderer>("Effect");
            AbstractPvrSequence sequence = SceneBuilder.Add<PvrSpriteSequence>("Sequence", ("spriteRenderer", renderer));
            var starts = 0;
            sequence.OnPlayStart += () => starts++;
            // Deactivated before PlayFromUrl, so loading starts while hidden.
            sequence.gameObject.SetActive(false);

            sequence.PlayFromUrl(new AbstractPvrSequence.Parameters { DescriptorUrl = "http://127.0.0.1/fx/hidden.json", Fps = 10 });
            sequence.gameObject.SetActive(true);
            RunUntil(() => renderer.sprite != null);
            // Playback starts exactly once after the object is shown.
            Assert.Equal(1, starts);
        }
    }
}
