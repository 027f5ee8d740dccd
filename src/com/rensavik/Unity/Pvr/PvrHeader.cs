/*
 * Holds the header fields that PvrTextureProvider.Fetch reads, in read order, from a downloaded
 * texture file ahead of the pixel data; the Texture2D is built from Width, Height, TextureFormat,
 * MipMapCount and IsColourSpaceLinear.
 */
using System;
using UnityEngine;

namespace com.rensavik.Unity.Pvr {
    internal struct PvrHeader {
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
        /// Only the values 11 and 23 are accepted, mapping to DXT5 and ETC2_RGBA8; any other value
        /// throws, which ends that texture's load.
        /// </summary>
        internal static TextureFormat GetTextureFormatFromInt64(Int64 value) {
            return value switch {
                11 => TextureFormat.DXT5,
                23 => TextureFormat.ETC2_RGBA8,
                _ => throw new Exception($"Unsupported PVR Pixel Format {value}, sorry.")
            };
        }
    }
}
