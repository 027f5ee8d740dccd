/*
 * Popup window base class. Hide removes the window through the global popup manager and then
 * dispatches eventClose. dispose only drops the init locker.
 */
using FlashSubstitutes.flash.events;

using VelroLix.FlashRewrittenClassStructure.popup;

namespace VelroLix
{
    public class UIOWindow : ITMPopup
    {
        public const string EventClose = "eventClose";
		public ILockable InitLocker;

		public virtual void init()
        {
        }

		public void Hide()
        {
			GlobalPopupManager.instance.hidePopup(this);
			dispatchEvent(new FlashEvent(EventClose, true, false, null));
		}

		public virtual void dispose()
        {
			InitLocker = null;
		}
	}
}
