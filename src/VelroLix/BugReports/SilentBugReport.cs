/*
 * Report data: subject defaulting to "Silent Bug", message, screenshot flag.
 */
namespace VelroLix.BugReports
{
    public class SilentBugReport
    {
        public string MailSubject = "Silent Bug";

        public string Message;

        public bool NeedScreenshoot;
    }
}
