using FlashSubstitutes;
using FlashSubstitutes.flash.display;

namespace VelroLix.FlashRewrittenClassStructure.popup
{

    /// <summary>
    /// Contract for the popup layer that shows and hides popups, context menus and the background
    /// lock.
    /// </summary>
    public interface ITMPopupLayer
    {
        /// <summary>
        /// hides context menu
        /// </summary>
        void hideContextMenu();

        /// <summary>
        /// hides popup
        /// </summary>
        /// <param name="popup"> popup to hide</param>
        void hidePopup(ITMPopup popup);

        /// <summary>
        /// removes background lock
        /// </summary>
        void removeLock();

        /// <summary>
        /// sets background lock
        /// </summary>
        /// <param name="clickClose"> если нужно закрыть всплывающее окно при клике на заднем фоне</param>
        void setLock(bool clickClose);

        /// <summary>
        /// shows context menu
        /// </summary>
        /// <param name="data"> data to show</param>
        void showContextMenu(object data);

        /// <summary>
        /// shows popup
        /// </summary>
        /// <param name="popup"> popup to show</param>
        /// <param name="isModal"> если всплывающее окно является модальным(имеет затемненный задний фон)</param>
        /// <param name="clickClose"> если нужно закрыть всплывающее окно при клике на заднем фоне</param>
        void showPopup(ITMPopup popup,bool isModal=false, bool clickClose=true);
    }

    public class ITMPopup : FlashSprite
    {

    }
}
