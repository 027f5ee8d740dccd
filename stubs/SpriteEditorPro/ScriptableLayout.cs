// Stand-in for Vis.SpriteEditorPro's ScriptableLayout: a sprite sheet's text description read into cells by the
// settings' nodes and separator. The package's format is not known here, so a layout reads no cells (the graphic
// editor's parsers then find nothing to cut).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vis.SpriteEditorPro
{
    /// <summary>One sprite of a layout: its index, name, rectangle (cropped and whole) and start point in the tile.</summary>
    public struct ScriptableLayoutCell
    {
        public int index;
        public string name;
        public Rect rect;
        public Rect fullRect;
        public Vector2Int offset;
        public Vector2Int size;

        public string SpriteName => name;
        public Rect SpriteRect => rect;
        public Vector2Int SpriteOffsetInTile => offset;

        public void Deconstruct(out int index, out string name, out Rect croppedRect, out Rect fullRect, out Vector2Int realStart, out Vector2Int size)
        {
            index = this.index;
            name = this.name;
            croppedRect = rect;
            fullRect = this.fullRect;
            realStart = offset;
            size = this.size;
        }
    }

    public class ScriptableLayout : IEnumerable<ScriptableLayoutCell>
    {
        public ScriptableLayout(Func<string> text, Func<string[]> nodes, Func<string> separator, Rect area = default, object context = null)
        {
        }

        public IEnumerator<ScriptableLayoutCell> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A layout's settings asset: the nodes of a sprite's line and their separator.</summary>
    public class ScriptableLayoutSettingsHolder : ScriptableObject
    {
        public string[] Nodes = new string[0];
        public string Separator = "";
    }
}
