/*
 * Handles failures to connect to the location socket server. Only the first failure reaches the
 * handler. Unless time scale is zero at that moment, it shows a localized hint with the port and
 * publishes a silent bug report naming host and port.
 */
using System;
using System.Linq;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using VelroLix.BugReports;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LocationSocketServerErrorHandler : MonoBehaviour
	{
		[SerializeField] private ConvergenceConnectorValue _convergenceConnector;
		[SerializeField] private ServerDataProviderContainer _serverDataProviderContainer;
		[SerializeField] private SilentBugReportReactiveStatelessValue _silentBugs;

		private bool _silentBugreportWasSent;

		private void Start()
		{
			// Take(1) completes after the first failure. If time scale is zero then, the handler
			// returns and no later failure is seen.
			_serverDataProviderContainer.Interface.ConnectFails.Take(1).Subscribe(a =>
			{
				if (_silentBugreportWasSent || Time.timeScale == 0)
					return;
				
				var gameActionPopUp = _convergenceConnector.Value.Ask<IMessageDisplay>();
				var localization = _convergenceConnector.Value.Ask<IRawLocalizationDataProvider>();
				// The %PORT% placeholder in the localized text is replaced with the failing port
				// number, e.g. 8080.
				gameActionPopUp.ShowMessage(
					localization.GetLocalizedString("err.check_loc_port").Replace("%PORT%", $"{a.port}"));
				
				_silentBugs.Publish(new SilentBugReport
				{
					MailSubject = "Couldn't connect to location socket server", 
					Message = $"URL: {a.host}:{a.port}"
				});
				
				_silentBugreportWasSent = true;
			});
		}
	}
}
