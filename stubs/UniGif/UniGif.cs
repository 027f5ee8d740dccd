// Stand-in for UniGif: GIF bytes into one texture per frame with its delay (decoded by StbImageSharp's animated GIF
// reader), and UniGifImage, which loads a GIF from a url and shows its frames on the object's RawImage in turn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StbImageSharp;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class UniGif
{
    public class GifTexture
    {
        public Texture2D m_texture2d;
        public float m_delaySec;

        public GifTexture(Texture2D texture2d, float delaySec) { m_texture2d = texture2d; m_delaySec = delaySec; }
    }

    /// <summary>Calls back with the frames, the loop count (0 loops for ever, -1 when the GIF has no loop
    /// extension), width and height; with null and zeros when the bytes are no GIF.</summary>
    public static IEnumerator GetTextureListCoroutine(byte[] bytes, Action<List<GifTexture>, int, int, int> callback,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false, bool grayScale = false)
    {
        List<GifTexture> frames;
        try { frames = Decode(bytes, filterMode, wrapMode, grayScale); }
        catch (Exception e)
        {
            if (debugLog) Debug.LogError("UniGif: " + e.Message);
            frames = null;
        }
        if (frames == null || frames.Count == 0) { callback?.Invoke(null, 0, 0, 0); yield break; }
        if (debugLog) Debug.Log($"UniGif: {frames.Count} frames");
        callback?.Invoke(frames, LoopCount(bytes), frames[0].m_texture2d.width, frames[0].m_texture2d.height);
    }

    private static List<GifTexture> Decode(byte[] bytes, FilterMode filterMode, TextureWrapMode wrapMode, bool grayScale)
    {
        var frames = new List<GifTexture>();
        foreach (var frame in ImageResult.AnimatedGifFramesFromStream(new MemoryStream(bytes), ColorComponents.RedGreenBlueAlpha))
        {
            var colors = new Color[frame.Width * frame.Height];
            for (var y = 0; y < frame.Height; y++)
                for (var x = 0; x < frame.Width; x++)
                {
                    var i = ((frame.Height - 1 - y) * frame.Width + x) * 4;
                    var c = new Color32(frame.Data[i], frame.Data[i + 1], frame.Data[i + 2], frame.Data[i + 3]);
                    if (grayScale) c.r = c.g = c.b = (byte)(0.299f * c.r + 0.587f * c.g + 0.114f * c.b);
                    colors[y * frame.Width + x] = c;
                }
            var texture = new Texture2D(frame.Width, frame.Height) { filterMode = filterMode, wrapMode = wrapMode };
            texture.SetPixels(colors);
            texture.Apply();
            frames.Add(new GifTexture(texture, frame.DelayInMs / 1000f));
        }
        return frames;
    }

    /// <summary>The repeat count of the NETSCAPE2.0 application extension.</summary>
    private static int LoopCount(byte[] bytes)
    {
        var mark = Encoding.ASCII.GetBytes("NETSCAPE2.0");
        for (var i = 0; i + mark.Length + 4 < bytes.Length; i++)
            if (bytes.AsSpan(i, mark.Length).SequenceEqual(mark)) return bytes[i + mark.Length + 2] | bytes[i + mark.Length + 3] << 8;
        return -1;
    }
}

public class UniGifImage : MonoBehaviour
{
    private List<UniGif.GifTexture> frames;

    /// <summary>Loads the GIF at the url and, when autoPlay, shows its frames in turn on the RawImage.</summary>
    public IEnumerator SetGifFromUrlCoroutine(string url, bool autoPlay = true, bool debugLog = false)
    {
        using (var request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("UniGif: " + request.error + " url=" + url);
                yield break;
            }
            yield return UniGif.GetTextureListCoroutine(request.downloadHandler.data, (list, loops, w, h) => frames = list, debugLog: debugLog);
        }
        var image = GetComponent<RawImage>();
        for (var i = 0; autoPlay && frames != null && image != null; i = (i + 1) % frames.Count)
        {
            image.texture = frames[i].m_texture2d;
            yield return new WaitForSeconds(frames[i].m_delaySec);
        }
    }
}
