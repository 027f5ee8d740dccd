/*
 * Stores the pixel centre of one hexagon cell, computed once from its grid column and row by
 * Hexagon.getGlobalPoint.
 */
namespace VelroLix.FlashRewrittenClassStructure.locations
{
    public class GridCellBase
    {
        public const int Width = 60;
        public const int Height = 44;
        public int Px;
        public int Py;

        public GridCellBase(int px, int py, uint lineColor = 0xffffff, float alpha = 0.1f)
        {
            // Column 2, row 3 gives (150, 99): 2·60 plus a half-width shift for the odd row, and
            // 3·33.
            var point = Hexagon.getGlobalPoint(px, py);
            Px = point.x;
            Py = point.y;
        }
    }
}
