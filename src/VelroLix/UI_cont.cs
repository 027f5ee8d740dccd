/*
 * Popup container with helpers that center the container on a point, lay out a row or column of
 * display objects around a center coordinate, and destroy it once by detaching it and emptying its
 * children.
 */
using FlashSubstitutes.flash.display;

using VelroLix.FlashRewrittenClassStructure;
using VelroLix.FlashRewrittenClassStructure.popup;

using UnityEngine;

namespace VelroLix
{
    public class UI_cont : ITMPopup
    {
        protected static int unid = 0;

        protected int cuid;

        protected bool destroyed;

        public UI_cont()
        {
        }

        private void warn(string _txt)
        {
            Debug.Log("WARNING: " + _txt);
            Debug.Log(" // time: " + new FlashSubstitutes.FlashDate().ToString());
        }

        /// <summary>
        /// Passing -1 leaves that axis unchanged. Otherwise the given point becomes the center; for
        /// example, _x 400 with width 100 puts X at 350.
        /// </summary>
        public void pos_center(int _x, int _y)
        {
			if(_x != -1)
        	    this.X = _x - this.Width / 2;
			if(_y != -1)			
            	this.Y = _y - this.Heigth / 2;
        }

        /// <summary>
        /// The total width is the sum of the item widths plus one gap fewer than the item count,
        /// and the row starts half that total left of center. For example, widths 40 and 60 with
        /// gap 10 span 110, so centered at 200 the items land at X 145 and 195.
        /// </summary>
        public void pos_horizontal(int _center_x, FlashDisplayObject[] _list, int _dx)
        {
            int _width = (_list.Length * _dx - _dx);
            for (int _i = 0; _i < _list.Length; _i++)
                _width += _list[_i].Width;

            _center_x -= _width / 2;

            for (int _i = 0; _i < _list.Length; _i++)
            {
                _list[_i].X = _center_x;
                _center_x += _list[_i].Width + _dx;
            }
        }

        /// <summary>
        /// Same layout as the row, applied vertically with Heigth and a gap of _dy.
        /// </summary>
        public void pos_vertical(int _center_y, FlashDisplayObject[] _list, int _dy)
        {
            var _height = (_list.Length * _dy - _dy);
            for (var _i = 0; _i < _list.Length; _i++)
                _height += _list[_i].Heigth;

            _center_y -= _height / 2;

            for (var _i = 0; _i < _list.Length; _i++)
            {
                _list[_i].Y = _center_y;
                _center_y += _list[_i].Heigth + _dy;
            }
        }

        /// <summary>
        /// A second call only logs a warning. Children still present are logged and removed from
        /// the last index down, so the remaining indices stay valid while removing.
        /// </summary>
        public virtual void destroy()
        {
            if (destroyed)
                this.warn("UI_cont cant be destroyed twice");
            else
            {
                destroyed = true;

                if (Parent != null)
                    Parent.removeChild(this);

                if (this.numChildren > 0)
                {
                    this.warn(string.Format("UI_cont have {0} childrens(must be 0)", numChildren));
                    Debug.Log(" // childrens list:");
                    while (this.numChildren > 0)
                    {
                        var _i = this.numChildren - 1;
                        Debug.Log(string.Format(" // #{0} : {1}", _i, getChildAt(_i)));
                        removeChildAt(_i);
                    }
                }
            }
        }
    }
}
