/*
 * Starts letter writing, with an isNew flag and an optional receiver string.
 */
namespace ZenbeRix.Mail.Scripts
{
    public interface IMailWriteLetterStarter
    {
        void Show(bool isNew, string receiver = "");
    }
}
