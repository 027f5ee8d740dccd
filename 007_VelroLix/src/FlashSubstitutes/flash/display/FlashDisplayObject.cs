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
    }
}
