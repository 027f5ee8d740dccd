/*
 * Callback contract for a new unread mail count. The count is passed as a short, so it cannot
 * exceed 32767.
 */
namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface IUnreadMailCountChangeResponder
    {
        void RespondToMailCountChange(short unreadCount);
    }
}
