/*
 * An immutable holder for decoded GIF data: frame textures and sprites, per-frame delays, loop
 * count, width and height.
 */
using UnityEngine;

namespace VelroLix
{
    public sealed class GifInfo
    {
        public readonly Texture2D[] Textures;
        public readonly Sprite[] Sprites;

        public readonly float[] Delay;
        public readonly int LoopCount;

        public readonly int Width;
        public readonly int Height;

        /// <summary>
        /// The arrays are stored by reference. Readonly stops the fields from being reassigned but
        /// not the array elements from being changed.
        /// </summary>
        public GifInfo(Texture2D[] textures, Sprite[] sprites, float[] delay, int loopCount, int width, int height)
        {
            Textures = textures;
            Sprites = sprites;

            Delay = delay;
            LoopCount = loopCount;

            Width = width;
            Height = height;
        }
    }
}
