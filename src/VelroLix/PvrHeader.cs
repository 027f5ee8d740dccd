/*
 * Holds the fields read from a PVR texture header and maps its pixel-format code to a Unity
 * TextureFormat.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    internal struct PvrHeader
    {
        internal int Version { get; set; }
        internal int Flags { get; set; }
        internal TextureFormat TextureFormat { get; set; }
        internal bool IsColourSpaceLinear { get; set; }
        internal int ChannelType { get; set; }
        internal int Height { get; set; }
        internal int Width { get; set; }
        internal int Depth { get; set; }
        internal int NumberOfSurfaces { get; set; }
        internal int NumberOfFaces { get; set; }
        internal int MipMapCount { get; set; }
        internal int MetadataSize { get; set; }
        internal byte[] Metadata { get; set; }
        /// <summary>
        /// Only two pixel-format codes are recognised. Every other value throws, so callers cannot
        /// continue with an unknown format.
        /// </summary>
        internal static TextureFormat GetTextureFormatFromInt64(long value)
        {
            switch (value)
            {
                // pvr format
                case 0x0b:
                    return TextureFormat.DXT5;

                // pvr format
                case 23:
                    return TextureFormat.ETC2_RGBA8;

                default:
                    // The exception message includes the unrecognised value to help identify which
                    // format was not handled.
                    throw new Exception(string.Format("Unsupported PVR Pixel Format {0}, sorry.", value));
            }
        }
    }
}
