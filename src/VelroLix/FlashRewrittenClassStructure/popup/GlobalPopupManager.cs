using FlashSubstitutes.flash.display;
using UnityEngine;

namespace VelroLix.FlashRewrittenClassStructure.popup
{
    /// <summary>
    /// Fallback popup layer used until setInstance replaces it; every call only logs.
    /// </summary>
    public class GlobalPopupManager : ITMPopupLayer
    {
        private static ITMPopupLayer _me;

        public GlobalPopupManager() { }

        /// <summary>
        /// Created lazily; the static holds the interface, so any registered layer is returned.
        /// </summary>
        public static ITMPopupLayer instance
        {
            get
            {
                if (_me == null)
                    _me = new GlobalPopupManager();
                return _me;
            }
        }

        /// <summary>
        /// Passing null brings back the logging fallback on the next read.
        /// </summary>
        public static void setInstance(ITMPopupLayer me)
        {
            _me = me;
        }

        void ITMPopupLayer.hideContextMenu()
        {
            Debug.Log("GlobalPopupManager was not set!");
        }

        /// <summary>
        /// hides popup
        /// </summary>
        /// <param name="popup"> popup to hide</param>
        void ITMPopupLayer.hidePopup(ITMPopup popup)
        {
            Debug.Log("GlobalPopupManager was not set!");
        }

        void ITMPopupLayer.removeLock()
        {
            Debug.Log("GlobalPopupManager was not set!");
        }

        void ITMPopupLayer.setLock(bool clickClose)
        {
            Debug.Log("GlobalPopupManager was not set!");
        }

        void ITMPopupLayer.showContextMenu(object data)
        {
            Debug.Log("GlobalPopupManager was not set!");
        }

        /// <summary>
        /// shows popup
        /// </summary>
        /// <param name="popup"> popup to show</param>
        /// <param name="isModal"> если всплывающее окно является модальным(имеет затемненный задний фон)</param>
        /// <param name="clickClose"> если нужно закрыть всплывающее окно при клике на заднем фоне</param>
        void ITMPopupLayer.showPopup(ITMPopup popup, bool isModal, bool clickClose)
        {
            Debug.Log("GlobalPopupManager was not set!");
        }
    }
}
