/*
 * Provides two test actions: one writes an error log line, the other publishes a fixed silent bug
 * report that requests a screenshot.
 */
using VelroLix.BugReports;
using UnityEngine;

namespace VelroLix
{
    public class TestCheat : MonoBehaviour
    {
        [SerializeField] private SilentBugReportReactiveStatelessValue _silentBugs;

        public void Test() => Debug.LogError($"TestCheat is working.");

        /// <summary>
        /// Subscribers of _silentBugs receive this report each time the method is called.
        /// </summary>
        public void TestSilent() => _silentBugs.Publish(
            new SilentBugReport
            {
                Message = "cheat silent bug message",
                MailSubject = "cheat silent bug subject",
                NeedScreenshoot = true
            });
    }
}
