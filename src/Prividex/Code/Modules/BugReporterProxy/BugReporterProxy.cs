/*
 * Turns a silent bug report request into a SilentBugReport and publishes it through a serialized
 * reactive value; sending is left to whatever listens there.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporterProxy.Abstractions;
using VelroLix.BugReports;
using UnityEngine;

namespace Prividex.Code.Modules.BugReporterProxy
{
	public class BugReporterProxy : ConvergedMonoBehaviour, IBugReporterProxy
	{
		/// <summary>
		/// Set in the Unity inspector.
		/// </summary>
		[SerializeField]
		private SilentBugReportReactiveStatelessValue bugReports;

		public void SendSilentBugReport(string subject, string message, bool needScreenshot)
		{
			this.Trace(string.Format("Sending silent bug report with subject '{0}' and message '{1}'. Attaching screenshot: {2}.", subject, message, needScreenshot));

			var report = new SilentBugReport
			{
				MailSubject = subject,
				Message = message,
				NeedScreenshoot = needScreenshot
			};

			// The method neither waits for nor checks any result of publishing.
			this.bugReports.Publish.Invoke(report);
		}
	}
}
