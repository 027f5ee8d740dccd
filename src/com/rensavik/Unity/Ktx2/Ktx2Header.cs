using System;
using UnityEngine;

namespace com.rensavik.Unity.Ktx2
{
    /// <summary>
    /// Holds the parsed fields of a texture header.
    /// </summary>
    internal struct Ktx2Header
    {
        internal int Version { get; set; }

        internal int Flags { get; set; }

        internal TextureFormat TextureFormat { get; set; }

        /// <summary>
        /// Color space; false is sRGB, true is linear
        /// </summary>
        internal bool IsColourSpaceLinear { get; set; }

        internal int ChannelType { get; set; }

        internal int Height { get; set; }

        internal int Width { get; set; }

        /// <summary>
        /// Volume texture Z size; 0 or 1 means a 2D texture, where NumberOfSurfaces == 1.
        /// </summary>
        internal int Depth { get; set; }

        /// <summary>
        /// Number of array slices as
        /// defined by the graphics API.
        /// </summary>
        internal int NumberOfSurfaces { get; set; }

        /// <summary>
        /// For a cubemap, 6 faces. For all other textures, 1 face.
        /// </summary>
        internal int NumberOfFaces { get; set; }

        internal int MipMapCount { get; set; }

        internal int MetadataSize { get; set; }

        internal byte[] Metadata { get; set; }

        /// <summary>
        /// Maps a pixel format code to a Unity TextureFormat. Any code other than these four
        /// throws, so only these formats can be loaded.
        /// </summary>
        internal static TextureFormat GetTextureFormatFromInt64(long value)
        {
            switch (value)
            {
                case 7:return TextureFormat.DXT1;
                case 11: return TextureFormat.DXT5;
                case 22: return TextureFormat.ETC2_RGB;
                case 23: return TextureFormat.ETC2_RGBA8;
            }

            throw new Exception("Unsupported PVR Pixel Format " + value + ", sorry.");
        }
    }
}
