/*
 * Holds a bitmap's width, height and transparency flag, all set by the constructor, which does not
 * use fillColor; rect is not assigned here, so it keeps its default RectInt until a caller sets
 * it.
 */
using FlashSubstitutes.flash.geom;
using UnityEngine;

namespace FlashSubstitutes.flash.display
{
    public class FlashBitmapData : IFlashBitmapDrawable
    {
        public int width;
        public int height;
        public bool transparent;
        public RectInt rect;

        public FlashBitmapData(int width, int height, bool transparent = true, uint fillColor = 0xffffffff)
        {
            this.width = width;
            this.height = height;
            this.transparent = transparent;
        }

        /// <summary>Draws the source into the bitmap through the matrix (nothing is drawn here).</summary>
        public void draw(IFlashBitmapDrawable source, FlashMatrix matrix = null)
        {
        }
    }
}
