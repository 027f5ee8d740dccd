/*
 * Shows simple OK alerts as modal popups through the global popup manager and remembers the most
 * recent one in a static field. A new alert first closes the previous one when the caller asks for
 * it or when AlwaysReplaceLast is set. The field is cleared when that alert closes or is disposed.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using popup = VelroLix.FlashRewrittenClassStructure.popup;
using static FlashSubstitutes.FlashSubstitutes;

namespace VelroLix.FlashRewrittenClassStructure.ui {
	public class UIOAlert : UIOYesNoDialog {

		public static bool AlwaysReplaceLast = false;
		private static UIOAlert _lastAlert;

		public UIOAlert() {
			InitHaveCancelButton = false;
			LabelOk = "OK";
		}

		public override void init() {
			base.init();
		}

		/// <summary>
		/// Order matters: the old alert is closed first, then the new one is configured and
		/// initialised, the close listener is registered, the alert is stored as last, and only
		/// then is it shown, modal and not closed by a background click.
		/// </summary>
		public static UIOAlert show(string text, bool replaceLast = false, bool haveOkButton = true) {
			if ((replaceLast || AlwaysReplaceLast) && _lastAlert.IsTrue())
				_lastAlert.Close();
			UIOAlert alert = new UIOAlert();
			alert.InitHaveOKButton = haveOkButton;
			alert.Text = text;
			alert.init();
			alert.addEventListener(EventClose, (FlashEvent e) => _lastAlert = null, false, 0, false);
			_lastAlert = alert;
			popup.GlobalPopupManager.instance.showPopup(alert, true, false);
			return alert;
		}

		public override void dispose() {
			base.dispose();
			// Closes the last alert only when it is this one.
			if (_lastAlert == this)
				closeLast();
		}

		/// <summary>
		/// Closes and forgets the stored alert; does nothing when none is stored.
		/// </summary>
		private void closeLast() {
			if (_lastAlert.IsTrue()) {
				_lastAlert.Close();
				_lastAlert = null;
			}
		}
	}
}
