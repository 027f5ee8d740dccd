/*
 * Callback receiving the unread mail count as a short, so counts above 32767 cannot be passed.
 */
namespace Prividex.Code.Common.Abstractions.UI.Frame
{
    public interface IUnreadMailCountChangeResponder
    {
        void RespondToMailCountChange(short unreadCount);
    }
}
