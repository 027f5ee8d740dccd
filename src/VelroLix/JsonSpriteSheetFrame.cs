using System;

namespace VelroLix
{
    /// <summary>A frame of a JSON sprite sheet: its rectangle in the texture and where the trimmed sprite starts in its source.</summary>
    [Serializable]
    public class JsonSpriteSheetFrame
    {
        public JsonSpriteSheetRect frame;
        public JsonSpriteSheetRect spriteSourceSize;
    }

    /// <summary>A rectangle of a JSON sprite sheet, in pixels from the texture's top left.</summary>
    [Serializable]
    public class JsonSpriteSheetRect
    {
        public int x;
        public int y;
        public int w;
        public int h;
    }

    /// <summary>A JSON sprite sheet's description of itself (nothing of it is read).</summary>
    [Serializable]
    public class JsonSpriteSheetMeta
    {
    }
}
