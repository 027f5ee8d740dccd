/*
 * Immutable value type holding eight integers, one per direction around a centre, set once through
 * the constructor; a default instance holds zero in every slot.
 */
namespace VelroLix
{
    public struct NeighboursStruct
    {
        public readonly int TopLeft;
        public readonly int Top;
        public readonly int TopRight;
        public readonly int Left;
        public readonly int Right;
        public readonly int BottomLeft;
        public readonly int Bottom;
        public readonly int BottomRight;

        /// <summary>
        /// Parameters follow row order: top row left to right, then left and right, then bottom row
        /// left to right.
        /// </summary>
        public NeighboursStruct(int topLeft, int top, int topRight, int left, int right, int bottomLeft, int bottom, int bottomRight)
        {
            TopLeft = topLeft;
            Top = top;
            TopRight = topRight;
            Left = left;
            Right = right;
            BottomLeft = bottomLeft;
            Bottom = bottom;
            BottomRight = bottomRight;
        }
    }
}
