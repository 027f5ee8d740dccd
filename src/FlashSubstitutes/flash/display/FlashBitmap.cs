/*
 * A display object that holds a bitmap data reference; the constructor keeps only that reference,
 * taking pixel snapping and smoothing without storing them.
 */
using FlashSubstitutes.flash.geom;
using UnityEngine;

namespace FlashSubstitutes.flash.display
{
    public class FlashBitmap : FlashDisplayObject
    {
        public FlashBitmapData bitmapData;
        
        public FlashBitmap(FlashBitmapData bitmapData = null, string pixelSnapping = "auto" /*flash.display.PixelSnapping*/, bool smoothing = false)
        {
            this.bitmapData = bitmapData;
        }
    }
}
