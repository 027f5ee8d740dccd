// Stand-in for UnityEngine.Grid/GridLayout and UnityEngine.Tilemaps: cell/world conversion for rectangle and
// (point-top) hexagon layouts; a tilemap keeps its tiles per cell and its color, and the dump counts them; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public enum CellLayout { Rectangle = 0, Hexagon = 1, Isometric = 2, IsometricZAsY = 3 }

        public virtual Vector3 cellSize { get; set; } = Vector3.one;
        public virtual Vector3 cellGap { get; set; }
        public virtual CellLayout cellLayout { get; set; }

        /// <summary>Rectangle: cells side by side (with gaps). Hexagon: odd rows shift half a cell right, rows 3/4 of a cell apart.</summary>
        public Vector3 CellToLocal(Vector3Int cell)
        {
            Vector3 s = cellSize, g = cellGap;
            if (cellLayout == CellLayout.Hexagon)
                return new Vector3((cell.x + ((cell.y & 1) != 0 ? 0.5f : 0f)) * s.x, cell.y * s.y * 0.75f, cell.z * s.z);
            return new Vector3(cell.x * (s.x + g.x), cell.y * (s.y + g.y), cell.z * (s.z + g.z));
        }

        /// <summary>The cell holding a local point: the nearest hexagon center, or the rectangle the point falls in.</summary>
        public Vector3Int LocalToCell(Vector3 local)
        {
            Vector3 s = cellSize, g = cellGap;
            if (cellLayout == CellLayout.Hexagon)
            {
                var y = Mathf.RoundToInt(local.y / (s.y * 0.75f));
                return new Vector3Int(Mathf.RoundToInt(local.x / s.x - ((y & 1) != 0 ? 0.5f : 0f)), y, s.z == 0 ? 0 : Mathf.RoundToInt(local.z / s.z));
            }
            return new Vector3Int(Mathf.FloorToInt(local.x / (s.x + g.x)), Mathf.FloorToInt(local.y / (s.y + g.y)), s.z + g.z == 0 ? 0 : Mathf.FloorToInt(local.z / (s.z + g.z)));
        }

        public Vector3 GetCellCenterLocal(Vector3Int position)
            => cellLayout == CellLayout.Hexagon ? CellToLocal(position) : CellToLocal(position) + new Vector3(cellSize.x / 2, cellSize.y / 2, 0);
        public Vector3Int WorldToCell(Vector3 world) => LocalToCell(transform.InverseTransformPoint(world));
        public Vector3 GetCellCenterWorld(Vector3Int position) => transform.TransformPoint(GetCellCenterLocal(position));
    }

    public sealed class Grid : GridLayout { }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Keeps a tile per cell; its cells are those of the Grid above it. The dump shows how many of each tile it holds.</summary>
    public sealed class Tilemap : GridLayout, Engine.IShowable
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public Grid layoutGrid => GetComponentInParent<Grid>();
        public override Vector3 cellSize { get => layoutGrid?.cellSize ?? base.cellSize; set => base.cellSize = value; }
        public override Vector3 cellGap { get => layoutGrid?.cellGap ?? base.cellGap; set => base.cellGap = value; }
        public override CellLayout cellLayout { get => layoutGrid?.cellLayout ?? base.cellLayout; set => base.cellLayout = value; }
        public Color color { get; set; } = Color.white;

        public void SetTile(Vector3Int position, TileBase tile) { if (tile == null) tiles.Remove(position); else tiles[position] = tile; }
        public void SetTiles(Vector3Int[] positionArray, TileBase[] tileArray) { for (var i = 0; i < positionArray.Length; i++) SetTile(positionArray[i], tileArray[i]); }
        public TileBase GetTile(Vector3Int position) => tiles.TryGetValue(position, out var t) ? t : null;
        public void ClearAllTiles() => tiles.Clear();
        string Engine.IShowable.Shows() => tiles.Count == 0 ? null : "tiles: " + string.Join(", ", tiles.Values.GroupBy(t => t.name).OrderBy(g => g.Key, System.StringComparer.Ordinal).Select(g => $"{g.Key} x{g.Count()}"));
    }

    public sealed class TilemapRenderer : Renderer { }
}
