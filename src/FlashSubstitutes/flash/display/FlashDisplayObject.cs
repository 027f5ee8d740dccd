using FlashSubstitutes.flash.events;
using UnityEngine;

namespace FlashSubstitutes.flash.display
{
    /// <summary>
    /// Base display node: it dispatches events and can serve as a bitmap draw source.
    /// </summary>
    public class FlashDisplayObject : FlashEventDispatcher, IFlashBitmapDrawable
    {
        public float Alpha;
        public FlashDisplayObjectContainer Parent;
        public int Heigth, Width, X, Y, Z;
        public FlashDisplayObject Mask;

        /// <summary>The object's bounds in the coordinates of targetCoordinateSpace (its position summed up to their common parent).</summary>
        public RectInt getRect(FlashDisplayObject targetCoordinateSpace)
        {
            int x = 0, y = 0;
            for (var node = this; node != null && node != targetCoordinateSpace; node = node.Parent)
            {
                x += node.X;
                y += node.Y;
            }
            return new RectInt(x, y, Width, Heigth);
        }
    }
}
