/*
 * Covers the graphics loaders and the frame player. PNG textures, sprites and GIF frames are
 * fetched from a local server, with a white fallback for missing files. A LoadableGraphic is
 * round-tripped through its binary form, and a player steps through its frames and answers clicks
 * and hover by what is drawn. PlayerOf builds the player's view hierarchy from prefab objects
 * before it sets the graphic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Start;
using UniRx;
using UnityEngine;
using VelroLix;
using Xunit;

namespace Game.Tests.VelroLix
{
    public class GraphicsTests : EngineTest
    {
        private T Await<T>(IObservable<T> observable) where T : class
        {
            T result = null;
            // Null values are skipped and frames run until a non-null one arrives, so a loader
            // that first emits null still yields its real result.
            observable.Where(v => v != null).Subscribe(v => result = v);
            RunUntil(() => result != null);
            return result;
        }

        /// <summary>A 1x1 GIF of two frames (red, then blue), 0.1 s each, looping for ever.</summary>
        private static byte[] TwoFrameGif()
        {
            var gif = new List<byte>(Encoding.ASCII.GetBytes("GIF89a")) { 1, 0, 1, 0, 0x80, 0, 0, 255, 0, 0, 0, 0, 255, 0x21, 0xFF, 11 };
            gif.AddRange(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
            gif.AddRange(new byte[] { 3, 1, 0, 0, 0 });
            foreach (var lzw in new byte[] { 0x44, 0x4C })
                gif.AddRange(new byte[] { 0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, lzw, 1, 0 });
            gif.Add(0x3B);
            return gif.ToArray();
        }

        [Fact]
        public void TexturesSpritesAndGifFramesComeFromTheServerWithAWhiteFallback()
        {
            using var server = new LocalServer();
            var png = new Texture2D(2, 1);
            png.SetPixels(new[] { Color.red, Color.blue });
            var pngBytes = png.EncodeToPNG();
            // Only the two known paths answer; anything else gets 404, which is how the fallback
            // is reached.
            server.Reply = r => r.PathAndQuery switch
            {
                "/a.png" => (200, pngBytes),
                "/anim.gif" => (200, TwoFrameGif()),
                _ => (404, new byte[0]),
            };
            var textures = SceneBuilder.Asset<PngTexturesManager>(("_httpServer", SceneBuilder.Asset<HttpServer>()));
            SceneBuilder.Add<Camera>("Camera");

            var texture = Await(textures.GetTexture(server.Url + "a.png"));
            // The PNG was written red then blue, so pixel (1, 0) coming back blue shows the bytes
            // were decoded and not just sized.
            Assert.Equal((2, 1, Color.blue), (texture.width, texture.height, texture.GetPixel(1, 0)));
            Assert.Equal(new Rect(0, 0, 2, 1), Await(textures.GetSprite(server.Url + "a.png")).rect);
            // A missing file gives a texture named white instead of an error, and the sprite for a
            // missing file is also built on a texture named white.
            Assert.Equal("white", Await(textures.GetTexture(server.Url + "missing.png")).name);
            Assert.Equal("white", Await(textures.GetSprite(server.Url + "missing.png")).texture.name);

            var gif = Await(SceneBuilder.Asset<GifTexturesManager>().GetGif(server.Url + "anim.gif"));
            Assert.Equal((0, 1, 1), (gif.LoopCount, gif.Width, gif.Height));
            Assert.Equal(new[] { 0.1f, 0.1f }, gif.Delay);
            Assert.Equal(new[] { Color.red, Color.blue }, gif.Textures.Select(t => t.GetPixel(0, 0)));
            Assert.Same(gif.Textures[1], gif.Sprites[1].texture);
        }

        /// <summary>A 4x2 texture whose left half is opaque red and right half clear, cut into two 2x2 frames.</summary>
        private static LoadableGraphic TwoFrameGraphic()
        {
            var texture = new Texture2D(4, 2);
            // Index i runs row by row over four columns, so i % 4 < 2 makes columns 0 and 1 red
            // and columns 2 and 3 clear in both rows.
            texture.SetPixels(Enumerable.Range(0, 8).Select(i => i % 4 < 2 ? Color.red : Color.clear).ToArray());
            // Each bit takes a 2x2 area starting at column x and is shown for one frame only, from
            // frame to frame + 1.
            AnimationBit Bit(float x, int frame) => new AnimationBit { Area = new TextureArea { X = x, Width = 2, Height = 2 }, FrameStart = frame, FrameFinish = frame + 1 };
            return new LoadableGraphic
            {
                FrameDuration = 6,
                Textures = new[] { texture },
                Scenes = new[] { new AnimationScene { Name = "idle", FramesCount = 2, Sequences = new[] { new RenderingSequence { Bits = new[] { Bit(0, 0), Bit(2, 1) } } } } },
            };
        }

        [Fact]
        public void LoadableGraphicRoundTripsItsBinaryFormatAndThePlayerPlaysItsFramesAndAnswersHits()
        {
            var bytes = LoadableGraphic.Serialize(TwoFrameGraphic());
            Assert.Equal(1, BitConverter.ToInt16(bytes, 0));
            var graphic = LoadableGraphic.Deserialize(bytes);
            Assert.Equal("idle", graphic.Scenes[0].Name);
            // Pixel (1, 1) lies in the red left half, so the texture survived the round trip.
            Assert.Equal(Color.red, graphic.Textures[0].GetPixel(1, 1));
            Assert.True(graphic.IsValid);
            // Cutting the data to 40 bytes makes Deserialize throw ArgumentException rather than
            // return a partial graphic.
            Assert.Throws<ArgumentException>(() => LoadableGraphic.Deserialize(bytes.Take(40).ToArray()));

            var player = PlayerOf(graphic);
            player.OnClick = () => { };

            var center = new Ray(new Vector3(0, 0, -10), Vector3.forward);
            var hit = new RaycastHit { distance = 10 };
            // After 0.1 s the first frame shows. A ray through the centre hits its opaque red
            // pixels, while a ray half a unit to the right misses.
            Frames(2, 0.05f);
            var renderer = player.Renderers.Single();
            Assert.Same(graphic.Scenes[0].Sequences[0].Sprites[0], renderer.sprite);
            Assert.True(player.CheckClicking(center, hit));
            Assert.True(player.CheckMouseOver(center, hit));
            Assert.False(player.CheckClicking(new Ray(new Vector3(0.5f, 0, -10), Vector3.forward), hit));
            // After another 0.1 s the clear frame shows, and the same centre ray no longer counts
            // as a click, so a hit depends on the frame shown.
            Frames(1, 0.1f);
            Assert.Same(graphic.Scenes[0].Sequences[0].Sprites[1], renderer.sprite);
            Assert.False(player.CheckClicking(center, hit));

            // With alpha at zero the player stops answering hover at the centre.
            player.SetAlpha(0);
            Frames(2);
            Assert.False(player.CheckMouseOver(center, hit));
        }

        [Fact]
        public void AFrameThatNoBitCoversShowsNothingAndThePlayerGoesOnToTheNextFrame()
        {
            var graphic = TwoFrameGraphic();
            // Three frames, with the second bit moved to frame 2, leave frame 1 with no bit at
            // all.
            graphic.Scenes[0].FramesCount = 3;
            graphic.Scenes[0].Sequences[0].Bits[1].FrameStart = 2;
            graphic.Scenes[0].Sequences[0].Bits[1].FrameFinish = 3;
            var player = PlayerOf(graphic);

            Frames(2, 0.05f);
            var renderer = player.Renderers.Single();
            Assert.Same(graphic.Scenes[0].Sequences[0].Sprites[0], renderer.sprite);
            Frames(1, 0.1f);
            // The uncovered frame clears the renderer's sprite, and the next frame's sprite sits
            // at index 2 of Sprites.
            Assert.Null(renderer.sprite);
            Frames(1, 0.05f);
            Assert.Same(graphic.Scenes[0].Sequences[0].Sprites[2], renderer.sprite);
        }

        private static LoadableGraphicPlayer PlayerOf(LoadableGraphic graphic)
        {
            // The sequence view gets a material built with no shader and its own SpriteRenderer.
            // The scene, the main view and the player each take the level below as their prefab.
            var sequence = SceneBuilder.Add<LoadableGraphicPlayerRenderingSequenceView>("SequencePrefab",
                ("_defaultMaterial", new Material((Shader)null)));
            SceneBuilder.Set(sequence, "_renderer", sequence.gameObject.AddComponent<SpriteRenderer>());
            var scene = SceneBuilder.Add<LoadableGraphicPlayerSceneView>("ScenePrefab", ("_sequencePrefab", sequence.gameObject));
            var view = SceneBuilder.Add<LoadableGraphicPlayerMainView>("View", ("_scenePrefab", scene.gameObject));
            var player = SceneBuilder.Add<LoadableGraphicPlayer>("Player", ("_view", view));
            view.transform.SetParent(player.transform);
            player.Graphic = graphic;
            return player;
        }
    }
}
