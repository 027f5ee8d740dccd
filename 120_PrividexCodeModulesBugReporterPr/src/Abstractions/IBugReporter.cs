namespace Prividex.Code.Modules.BugReporter.Abstractions
{
    /// <summary>
    /// Files a bug report without interrupting the player.
    /// </summary>
    public interface IBugReporter
    {
        void SendSilentBugReport(string subject, string message, bool needScreenshot = false);
    }
}
