using System;
using System.IO;

namespace Prividex.Code.Modules.PvrSequence.Json
{
    /// <summary>
    /// Field names must match the JSON keys exactly for JsonUtility to fill them.
    /// </summary>
    [Serializable]
    class SpriteDescriptor
    {
        public string filename; // should match the output name of the webp after exporting it from Photoshop
        public int x;
        public int r;
        public int y;
        public int b;
        public int ocx;
        public int ocy;

        // Custom (non-serialized) properties

        [NonSerialized] public AtlasDescriptor Atlas;

        /// <summary>
        /// Frames are sorted and filtered by this name, so "F001.png" and "F001.webp" compare
        /// equal.
        /// </summary>
        public string Name => Path.GetFileNameWithoutExtension(filename);

        /// <summary>
        /// The sprite decriptor with the given easyName on whatever atlas we can find it in.
        /// </summary>
        public static bool TryGetSpriteForEasyName(string easyName, out SpriteDescriptor sprite, PvrDescriptor pvrDescriptor)
        {
            sprite = null;

            foreach (var atlas in pvrDescriptor.Atlases)
            {
                // Resets sprite to null on a miss so a failed atlas never leaves a stale result
                // before the next one is tried.
                sprite = atlas.TryGetSpriteForEasyName(easyName, out sprite) ? sprite : null;

                if (sprite != null)
                    break;
            }

            return sprite != null;
        }

        // These are camel-case since that's what the JS library is generating.
        // Unity & C# can handle camel-case variables, but`.` and `/` are needle-in-haystack types of problems to find & fix later after an export.
        public int X => x;
        public int Y => y;
        /// <summary>
        /// r and b are inclusive edges: x 10 to r 19 gives W 10, not 9.
        /// </summary>
        public int W => r - x + 1;
        public int H => b - y + 1;
        public int OCX => ocx;
        public int OCY => ocy;
    }
}
