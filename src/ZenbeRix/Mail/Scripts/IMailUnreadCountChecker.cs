/*
 * Exposes a readable and writable unread-mail count stored as a short.
 */
namespace ZenbeRix.Mail.Scripts
{
    public interface IMailUnreadCountChecker
    {
        short UnreadMails { get; set; }
    }
}
