/*
 * Bitmap placed at construction according to one of two anchor modes and detached by destroy.
 */
using FlashSubstitutes.flash.display;

using VelroLix.FlashRewrittenClassStructure;
using VelroLix.FlashRewrittenClassStructure.popup;

using UnityEngine;

namespace VelroLix
{
    public class UI_pic : FlashBitmap
    {
        public const int PtTl = 10;
        public const int PtCc = 11;

        public UI_pic(FlashBitmapData _bd, int _x, int _y, int _pos_type) : base(_bd)
        {
            // PtTl treats the point as the top-left corner and PtCc as the center; for example, a
            // 64-wide bitmap with PtCc at x 100 gets X 68. Any other mode leaves the position
            // unset.
            switch (_pos_type)
            {
                case PtTl:
                    X = _x;
                    Y = _y;
                    break;

                case PtCc:
                    X = _x - Width / 2;
                    Y = _y - Heigth / 2;
                    break;
            }
         }

        public void destroy()
        {
            // Releases the bitmap data reference before detaching from the parent, if there is
            // one.
            bitmapData = null;
            if (Parent != null)
                Parent.removeChild(this);
        }
    }
}
