/*
 * UI_cont_ext adds a config, a logger and a log prefix to a container and stamps each instance
 * with a unique id from the shared UI_cont.unid counter. UI_locker is an overlay that fades in
 * when active is set true and fades out when it is set false, stepping Alpha once per enterFrame
 * event. It puts itself into the given container when fading in and removes itself once alpha
 * reaches zero. destroy detaches it and stops the frame loop.
 */
using System;
using FlashSubstitutes;
using FlashSubstitutes.flash.display;
using FlashSubstitutes.flash.events;


namespace VelroLix.FlashRewrittenClassStructure.ui
{
	public class UI_cont_ext : UI_cont
	{
		protected Iapp_conf Cfg;
		protected VelroLix.FlashRewrittenClassStructure.utils.ILogger cLog;
		protected String log_prefix;

		public UI_cont_ext(Iapp_conf _Cfg, String _log_prefix)
		{
			Cfg = _Cfg;
			cLog = Cfg.cLog;
			log_prefix = _log_prefix;
			// Takes the current counter value and then advances it, so consecutive instances get
			// consecutive ids.
			cuid = UI_cont.unid;
			UI_cont.unid++;
		}

		protected void log(String _txt,uint _col=0)
		{
			// Logs only when the config supplied a logger; for example, prefix "anims_cont:" and
			// id 7 give "anims_cont: [7] " followed by the text.
			if (cLog != null) cLog.add(log_prefix + " [" + cuid + "] " + _txt, _col);
		}
		public override string ToString()
		{
			return "UI_cont_ext: " + log_prefix + " [" + cuid + "]";
		}
		/// <summary>
		/// Base destroy runs first and then the references are dropped; after that, log calls write
		/// nothing because cLog is null.
		/// </summary>
		public override void destroy()
		{
			base.destroy();
			Cfg = null;
			cLog = null;
			log_prefix = null;
		}

	}

	public class UI_locker : UI_cont
	{
		private FlashDisplayObjectContainer cont;
		private bool is_active;
		private bool in_frame;
		private float delta;
		private float delta_in;
		private float delta_out;
		private Int32 delay_in;
		private Int32 delay_rest;

		private bool skip_dispatcher;
		private Action<bool> dispatcher;

		public UI_locker(Int32 _x, Int32 _y, Int32 _w, Int32 _h,FlashDisplayObjectContainer _cont, float _alpha = 0.2f)
		{
			X = _x;
			Y = _y;
			cont = _cont;

			Alpha = 0;
			// With the default steps, fade-in adds 0.125 per frame and goes from 0 to 1 in 8
			// frames; fade-out subtracts one third per frame and goes from 1 to 0 in about 3
			// frames.
			delta_in = (float)0.125;
			delta_out = -(float)1 / 3;
		}

		public float in_value
		{
			set { delta_in = value; }
		}

		public float out_value
		{
			set { delta_out = value; }
		}

		public Int32 in_delay
		{
			set { delay_in = value; }
		}

		/// <summary>
		/// The dispatcher callback gets every change except the one right after skip_dispatcher was
		/// set, and that skip is then consumed. Fading in is skipped when delta is already
		/// positive, and fading out when it is already negative. delta starts at 0, so the first
		/// call in either direction proceeds.
		/// </summary>
		public bool active
		{
			set 
			{
				if (!skip_dispatcher)
				{
					if (dispatcher != null) dispatcher(value);
				}
				else skip_dispatcher = false;
				is_active = value;

				if (value)
				{
					if (delta > 0) return;
					in_cont(true);
					set_frame(delta_in);
				}
				else
				{
					if (delta < 0) return;
					set_frame(delta_out);
				}
			}
		}
		/// <summary>
		/// Makes the container's membership match _bool. When showing, it also calls addChild
		/// again, which in Flash display-list semantics leaves the locker as the container's
		/// topmost child.
		/// </summary>
		private void in_cont(bool _bool)
		{
			bool _state = cont.contains(this);

			if (_state == _bool) {}
			else {
				if (_bool) cont.addChild(this);
				else     cont.removeChild(this);
			}

			if (_bool) {
				if (!_state || (_state && cont.getChildIndex(this) != cont.numChildren)) {
					cont.addChild(this);
				}
			}
		}

		/// <summary>
		/// A positive delta restarts the in-delay countdown. The enterFrame listener is added only
		/// once, guarded by in_frame, so switching direction mid-fade only changes delta.
		/// </summary>
		private void set_frame(float _delta)
		{
			delta = _delta;
			if (_delta > 0) delay_rest = delay_in;
			if (!in_frame) {
				in_frame = true;
				this.addEventListener("enterFrame", frame_handler, false, 0, false);
			}
		}

		private void rem_frame()
		{
			if (in_frame) {
				in_frame = false;
				this.removeEventListener("enterFrame", frame_handler);
			}
		}

		private void frame_handler(FlashEvent e)
		{
			frame_apply();
		}

		/// <summary>
		/// Fade-in first spends delay_rest frames without change (in_delay 2 holds alpha for two
		/// frames). It then adds delta until the next value would reach 1, where alpha is clamped
		/// to 1 and the loop stops. Fade-out clamps at 0, stops the loop and removes the locker
		/// from its container.
		/// </summary>
		private void frame_apply()
		{
			float _value = Alpha + delta;

			if (delta > 0){
				if (delay_rest > 0) delay_rest--;
				else {
					if (_value < 1) Alpha = _value;
					else {
						Alpha = 1;
						rem_frame();
					}
				}
			} else {
				if (_value > 0) Alpha = _value;
				else {
					Alpha = 0;
					rem_frame();
					in_cont(false);
				}
			}
		}

		/// <summary>
		/// Leaves the container and stops the frame loop before base destroy, and drops the
		/// callback so it is not called afterwards.
		/// </summary>
		public override void destroy()
		{
			in_cont(false);
			rem_frame();
			dispatcher = null;
			base.destroy();
		}
	}



}
