/*
 * Serializable data for one atlas: its sprites, an image path resolved against the descriptor
 * URL's folder, and a size.
 */
using System;

namespace Prividex.Code.Modules.PvrSequence.Json
{
    [Serializable]
    public struct AtlasDescriptor
    {
        public SpriteDescriptor[] Sprites;
        public string ImagePath;
        public int Width;
        public int Height;
    }
}
