/*
 * Reacts to each HTTP exception published for the location server, handling at most one. When
 * handled, it publishes false to both the connect and need-to-connect flags, shows a localized
 * error text with the exception message through the message display taken from the convergence
 * connector, and publishes a silent bug report with the exception and inner exception details. A
 * latch then blocks later exceptions.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using VelroLix.BugReports;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LocationHttpServerErrorHandler : MonoBehaviour
	{
		[SerializeField] private ExceptionReactiveStatelessValue _httpExceptions;
		[SerializeField] private SilentBugReportReactiveStatelessValue _silentBugs;
		[SerializeField] private ConvergenceConnectorValue _convergenceConnector;
		[SerializeField] private BoolValue _reloads;
		[SerializeField] private BoolValue _connects;
		[SerializeField] private BoolValue _needToConnect;
		
		/// <summary>
		/// Latch set only after a message was shown, so every later exception is ignored.
		/// </summary>
		private bool _errorWindowShown;
		
		private void Start()
		{
			_httpExceptions.ReactiveValue.Subscribe(ex =>
			{
				// An exception arriving while time scale is zero is dropped without setting the
				// latch, so a later one can still show the window.
				if (_errorWindowShown || Time.timeScale == 0)
					return;

				_needToConnect.Publish(false);
				_connects.Publish(false);
				
				var localization = _convergenceConnector.Value.Ask<IRawLocalizationDataProvider>();
				var gameActionPopUp = _convergenceConnector.Value.Ask<IMessageDisplay>();
				gameActionPopUp.ShowMessage(
					$"{localization.GetLocalizedString("err.loc_connect")}: {ex.Message}.\r\n\r\n{localization.GetLocalizedString("err.try_refresh")}");
				
				// The report body is HTML with bold labels and line breaks. Inner exception fields
				// fall back to empty text when there is no inner exception.
				_silentBugs.Publish(new SilentBugReport
				{
					MailSubject = "[Silent] Couldn't connect to location http server", 
					Message = $"<b>Message</b>: {ex.Message}<br/>" +
					          $"<b>Source</b>: {ex.Source}<br/>" +
					          $"<b>StackTrace</b>: {ex.StackTrace}<br/>" +
					          $"<b>InnerException</b>: {ex.InnerException}<br/>" +
					          $"<b>InnerException.Message</b>: {ex.InnerException?.Message}<br/>" +
					          $"<b>InnerException.Source</b>: {ex.InnerException?.Source}<br/>" +
					          $"<b>InnerException.StackTrace</b>: {ex.InnerException?.StackTrace}"
				});
				
				_errorWindowShown = true;
			});
		}
	}
}
