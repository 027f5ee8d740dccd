/*
 * Lets callers hide HTML popups and ask whether any remain queued.
 */
namespace ZenbeRix.Common.PublicAccess
{
    public interface IHTMLPopupStarter
    {
        void Hide();
        bool HasPopupsInQueue { get; }
    }
}
