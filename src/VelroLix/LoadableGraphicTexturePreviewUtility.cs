/*
 * Draws a texture preview in a layout box no taller than 150 pixels.
 */
using UnityEngine;

namespace VelroLix
{
    public class LoadableGraphicTexturePreviewUtility
    {
        public static void DrawTexture(Texture2D texture)
        {
            GUILayout.Box(texture, GUILayout.MaxHeight(150));
        }
    }
}
