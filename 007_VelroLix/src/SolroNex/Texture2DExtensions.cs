using UnityEngine;

namespace SolroNex
{
    /// <summary>Texture helpers: a screenshot of what the main camera shows.</summary>
    public static class Texture2DExtensions
    {
        /// <summary>Renders the main camera into a screen-sized texture and reads it back into an RGB24 texture.</summary>
        public static Texture2D MakeScreenshoot()
        {
            var camera = Camera.main;
            var renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
            camera.targetTexture = renderTexture;
            var screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            camera.Render();
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            camera.targetTexture = null;
            RenderTexture.active = null;
            Object.Destroy(renderTexture);
            screenShot.Apply();
            return screenShot;
        }
    }
}
