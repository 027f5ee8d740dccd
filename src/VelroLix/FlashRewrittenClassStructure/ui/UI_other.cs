/*
 * anims_con holds a config, two action id constants and two empty objects. anims_cont is a logged
 * container that shows one animation at a time. It shows either the live movie clip or, when the
 * item animation option is off, a bitmap snapshot taken with every nested clip stopped on frame 1.
 * It can also clip itself with a square or rounded-square mask.
 */
using System;
using System.Linq;
using FlashSubstitutes;
using FlashSubstitutes.flash.display;
using FlashSubstitutes.flash.utils;


namespace VelroLix.FlashRewrittenClassStructure.ui
{
	public sealed class anims_con
{
	private Iapp_conf Cfg;
		public const Int32 Act1SpellRr = 504;
		public const Int32 Act2ItemSrr = 505;

    private FlashObject anims_cache;
    private FlashObject ANIMS;

	public anims_con(Iapp_conf _Cfg)
	{
		Cfg = _Cfg;
		anims_cache = new FlashObject();
		ANIMS = new FlashObject();
	}






    }




   
    public sealed class anims_cont : UI_cont_ext
    {
        private bool no_anim;

        private FlashMovieClip cur_anim;
        private FlashBitmap cur_img;
        private FlashSprite msk;

        private UI_pic border;

        public anims_cont(Iapp_conf _Cfg,Int32 _x, Int32 _y):base(_Cfg,"anims_cont:")
        {
            X = _x;
            Y = _y;

            options.OptionsModel _set = new options.OptionsModel();
            // no_anim is read only here, at construction, so it reflects the option's value when
            // the container was created.
            no_anim = _set.itemAnimationOff.value;
        }

        public void paste_from_appDom()
        { }

        /// <summary>
        /// Removes the snapshot bitmap and the live clip, stopping the clip first; it does nothing
        /// when neither is shown.
        /// </summary>
        public void rem_anim()
        {
            if (cur_img != null)
            {
                removeChild(cur_img);
                cur_img = null;
            }
            if (cur_anim == null) return;
            
            cur_anim.stop();
            removeChild(cur_anim);
            cur_anim = null;
        }
		
        public void add_anim(FlashMovieClip _mc)
        {
            rem_anim();
            
            if (!no_anim)
            {
                cur_anim = _mc;
                addChild(cur_anim);
            }
            else 
            {
                // Static path: the clip is added briefly so its rect can be measured in this
                // container's space, and nested clips are stopped on frame 1. It is drawn into a
                // transparent bitmap of at least 1x1 pixels, with the negated rect origin passed
                // to HC_matr. The bitmap is placed back at the rect origin and the clip is
                // removed. For example, a rect at (-10,-5) sized 40x30 gives a 40x30 bitmap at
                // (-10,-5).
                addChild(_mc);
                FUtils.processForAllChildrenTree(_mc, (FlashDisplayObject _do) => 
                {
                    if (_do is FlashMovieClip) (_do as FlashMovieClip).gotoAndStop(1);
                });

                UnityEngine.RectInt _r = _mc.getRect(this);
                FlashBitmapData _bd = new FlashSubstitutes.flash.display.FlashBitmapData(UnityEngine.Mathf.Max(_r.width, 1), UnityEngine.Mathf.Max(_r.height, 1), true, 0);
                _bd.draw(_mc, new HC_matr( - _r.x,- _r.y));
                cur_img = new FlashBitmap(_bd, "auto",false);
                cur_img.X = _r.x;
                cur_img.Y = _r.y;
                addChild(cur_img);
                removeChild(_mc);
            }

			if (border != null) addChild(border);
		}

		/// <summary>
		/// Reuses one mask sprite and clears its old drawing. It draws a filled square of side
		/// _side at (_delta,_delta), rounded by _round when that is positive, and makes it this
		/// container's mask. For example, set_mask(2, 60, 8) clips to a 60x60 rounded square
		/// starting at (2,2).
		/// </summary>
		public void set_mask(int _delta, int _side, int _round)
        {
            if (msk == null) msk = new FlashSprite();
			else msk.Graphics.Clear();

            FlashSubstitutes.flash.display.FlashSprite  _mask = msk;
			_mask.Graphics.beginFill(0, 1);
            if (_round > 0) _mask.Graphics.DrawRoundRect(_delta, _delta, _side, _side, _round, _round);
            else    _mask.Graphics.DrawRect(_delta, _delta, _side, _side);
			_mask.Graphics.EndFill();
            Mask = _mask;
            addChild(_mask);
        }

        public void set_border(string _name,int _dx,int _dy)
        {
			if (border != null)
			{
			}
        }

    }
}
