namespace Prividex.Code.Modules.BugReporter.Abstractions
{
    /// <summary>
    /// Files a bug report without interrupting the player.
    /// </summary>
    public interface IBugReporter
    {
        void SendSilentBugReport(string header, string body, bool needScreenshot = false);
    }
}
