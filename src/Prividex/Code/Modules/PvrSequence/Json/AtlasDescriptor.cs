/*
 * Describes one packed atlas: its texture's base name and the sprites cut from it. It can look up
 * a sprite by file-stem name, and it takes the atlas size from a metadata object built from the
 * base name.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence.Json
{
    [Serializable]
    class AtlasDescriptor
    {
        // [e.g. "1000_64-36.atl.pvr.json"]
        public string PvrBasename;

        public SpriteDescriptor[] Sprites;

        [NonSerialized] AtlasDescriptorMetadata _metadata;

        public AtlasDescriptor(string pvrBasename, SpriteDescriptor[] sprites)
        {
            (PvrBasename, Sprites) = (pvrBasename, sprites);

            _metadata = new AtlasDescriptorMetadata(pvrBasename);

            // Link all sprites to this atlas.
            foreach (var sprite in sprites)
                sprite.Atlas = this;
        }

        public bool TryGetSpriteForEasyName(string easyName, out SpriteDescriptor sprite)
        {
            // Scans the sprites in order, so with duplicate names the first match wins; no match
            // leaves sprite null and the method returns false.
            sprite = Sprites.AsQueryable().FirstOrDefault(spriteDescriptor => spriteDescriptor.Name == easyName);

            return sprite != null;
        }

        public (int Width, int Height) GetDimensions() => _metadata.GetDimensions();

        public int Width => GetDimensions().Width;

        public int Height => GetDimensions().Height;
    }
}
