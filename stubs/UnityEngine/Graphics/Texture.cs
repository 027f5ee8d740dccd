// Stand-in for UnityEngine's textures, sprites and materials: they keep their size, name and values (pixels decoded from PNG/JPG/GIF by
// StbImageSharp, encoded by StbImageWriteSharp); nothing is drawn.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4) { name = "white" }; t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { format = textureFormat; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, mipCount > 1) { }

        /// <summary>The pixels, row by row from the bottom left; a new texture is clear.</summary>
        private Color32[] Pixels => pixels != null && pixels.Length == width * height ? pixels : pixels = new Color32[width * height];

        /// <summary>Decodes a PNG, JPG or GIF (StbImageSharp) and takes its size; false when the bytes are no image.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // markNonReadable is ignored and the pixels stay readable; Unity makes them unreadable
            // after loading.
            if (data == null || data.Length == 0) return false;
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // format keeps its old value; Unity changes it on load, for example to RGB24 for a
            // JPG.
            width = image.Width; height = image.Height;
            pixels = new Color32[width * height];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return true;
        }

        /// <summary>Compressed GPU formats are not decoded: the texture keeps its size and stays clear.</summary>
        public void LoadRawTextureData(byte[] data) { }

        private byte[] Bytes(bool topFirst)
        {
            var p = Pixels;
            var bytes = new byte[width * height * 4];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var c = p[y * width + x];
                    var i = ((topFirst ? height - 1 - y : y) * width + x) * 4;
                    bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
                }
            return bytes;
        }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(Bytes(true), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG(int quality)
        {
            using var stream = new MemoryStream();
            new ImageWriter().WriteJpg(Bytes(true), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here; Unity wraps or clamps them by
        /// wrapMode, which is Repeat by default.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Takes the single pixel under the point, clamped, with no filtering; Unity blends the
        /// nearest four. On a texture 2 pixels wide, u = 0.5 gives pixel 1 here, while Unity mixes
        /// pixels 0 and 1 half and half.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel(Mathf.FloorToInt(u * width), Mathf.FloorToInt(v * height));
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public Color[] GetPixels() => Pixels.Select(c => (Color)c).ToArray();
        public Color[] GetPixels(int miplevel) => GetPixels();
        public void SetPixels(Color[] colors) { var p = Pixels; for (var i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i]; }
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// These do nothing here, so a texture stays readable even when makeNoLongerReadable is
        /// true; Unity uploads the pixels to the GPU and then drops the readable copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Reads from the active render target: nothing is drawn, so the pixels read are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }

        /// <summary>Puts the textures side by side in rows and copies their pixels in; returns each one's place as a 0..1 rect.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize) => PackTextures(textures, padding, maximumAtlasSize, false);
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            var places = new RectInt[textures.Length];
            int x = 0, y = 0, rowHeight = 0, w = 0, h = 0;
            for (var i = 0; i < textures.Length; i++)
            {
                var t = textures[i];
                // Only the width wraps into new rows: the atlas can grow taller than
                // maximumAtlasSize and no texture is scaled, where Unity scales textures down to
                // fit.
                if (x > 0 && x + t.width > maximumAtlasSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                places[i] = new RectInt(x, y, t.width, t.height);
                x += t.width + padding;
                rowHeight = Math.Max(rowHeight, t.height);
                w = Math.Max(w, places[i].xMax); h = Math.Max(h, places[i].yMax);
            }
            width = Math.Max(1, w); height = Math.Max(1, h); pixels = null;
            for (var i = 0; i < textures.Length; i++)
                for (var ty = 0; ty < textures[i].height; ty++)
                    for (var tx = 0; tx < textures[i].width; tx++)
                        SetPixel(places[i].x + tx, places[i].y + ty, textures[i].GetPixel(tx, ty));
            return places.Select(p => new Rect((float)p.x / width, (float)p.y / height, (float)p.width / width, (float)p.height / height)).ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data);
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public void Release() { }
        public void DiscardContents() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// Centered on zero whatever the pivot; Unity centers by the pivot, so a 100-pixel square
        /// at 100 pixels per unit with a bottom-left pivot has its center at (0.5, 0.5) there and
        /// at (0, 0) here.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        /// <summary>
        /// Empty until OverrideGeometry is called; Unity fills them with the sprite's generated
        /// mesh.
        /// </summary>
        public Vector2[] vertices { get; private set; } = new Vector2[0];
        public ushort[] triangles { get; private set; } = new ushort[0];
        public void OverrideGeometry(Vector2[] vertices, ushort[] triangles) { this.vertices = vertices; this.triangles = triangles; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>The pivot is given as a fraction of the rect and kept in pixels, as Unity reports it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture?.name };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
            => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border);
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get => size * 0.5f; set => size = value * 2f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public void Encapsulate(Vector3 point) { var lo = Vector3.Min(min, point); var hi = Vector3.Max(max, point); size = hi - lo; center = lo + size * 0.5f; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        private readonly System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        private T Get<T>(string name, T otherwise) => values.TryGetValue(name, out var v) && v is T t ? t : otherwise;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; else values[name] = value; }
        public Color GetColor(string name) => name == "_Color" ? color : Get(name, Color.clear);
        public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; else values[name] = value; }
        public Texture GetTexture(string name) => name == "_MainTex" ? mainTexture : Get<Texture>(name, null);
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name;
            foreach (var v in source.values) values[v.Key] = v.Value;
        }
    }
}
