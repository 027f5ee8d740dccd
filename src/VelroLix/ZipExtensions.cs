/*
 * Packs and unpacks byte arrays in the zlib format with ZLibStream, working entirely in memory.
 */
using System.IO;
using System.IO.Compression;

namespace VelroLix
{
    /// <summary>The map's zlib packing of location files (.lif, .map).</summary>
    public static class ZipExtensions
    {
        public static byte[] Decompress(this byte[] bytes)
        {
            using (var input = new ZLibStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }

        public static byte[] Compress(this byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                // The zlib stream must be disposed before ToArray so its final block and checksum
                // reach output. ToArray still works after output is closed.
                using (var zlib = new ZLibStream(output, CompressionLevel.Optimal))
                    zlib.Write(bytes, 0, bytes.Length);
                return output.ToArray();
            }
        }
    }
}
