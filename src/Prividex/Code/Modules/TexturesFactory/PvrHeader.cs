/*
 * Holds the fields of a PVR texture header and maps its eight-byte pixel format field to a Unity
 * TextureFormat.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Prividex.Code.Modules.TexturesFactory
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

        internal static TextureFormat GetTextureFormat(byte[] bytes)
        {
            var variableChars = bytes[4..];
            // The upper four bytes decide the encoding. Zero means the whole field is a numbered
            // format; otherwise the low four bytes are channel letters and the upper four are
            // their bit counts.
            var variant = BitConverter.ToInt32(variableChars);

            if (variant == 0)
            {
                var pf = BitConverter.ToInt64(bytes);

                // NOTE: This list can be extended.
                return pf switch
                {
                    7 => TextureFormat.DXT1,
                    11 => TextureFormat.DXT5,
                    22 => TextureFormat.ETC2_RGB,
                    23 => TextureFormat.ETC2_RGBA8,
                    _ => throw new Exception(string.Format("Unsupported PVR Pixel Format {0}, sorry.", pf)),
                };
            }
            else
            {
                var channelNames = bytes[..4];
                // Bit counts are joined as decimal numbers, so the bytes 'r','g','b','a' followed
                // by 8,8,8,8 give "rgba8888". Any name other than the two listed throws, including
                // names with wider channels such as a count of 16.
                var formatName = Encoding.ASCII.GetString(channelNames) + string.Join("", variableChars);

                return formatName switch
                {
                    "rgba4444" => TextureFormat.RGBA4444,
                    "rgba8888" => TextureFormat.RGBA32,
                    _ => throw new Exception("Unsupported PVR Pixel Format " + formatName + ", sorry."),
                };
            }
        }
    }
}
