/*
 * Handles a close request for the bank window by calling the bank's exit link on the main host. A
 * reply with error "0" starts a game state check. Any other reply shows its error code, and load
 * failures go to Debug.LogError.
 */
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankWithInventoryCloseCallResponder : MonoBehaviour, ICloseCallUiResponder
    {
        #region SerializeField

        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        #endregion

        #region Methods

        // ReSharper disable once UnusedMember.Local
        private void Awake()
        {
            // ReSharper disable once PossibleNullReferenceException
            convergence.Register(this);
        }

        // ReSharper disable once UnusedMember.Local
        private void OnDestroy()
        {
            // ReSharper disable once RedundantNameQualifier
            convergence?.Unregister(this);
        }

        public void RespondToCloseCall()
        {
            // The request URL is the main host URL with the initial data's exit link appended
            // unchanged.
            var mainHostUrl = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            var initialData = convergence.Ask<IBankInitialDataProvider>().InitialData;
            // ReSharper disable once PossibleNullReferenceException
            convergence.Ask<Abstractions.XmlLoader.IXmlLoader>().FetchAsync(mainHostUrl + initialData.ExitLink,
                xDocument =>
                {
                    // A missing document, root or attribute leaves code null, and ShowMessage
                    // receives it as it is.
                    var code = xDocument?.Root?.Attribute(XName.Get("error"))?.Value;
                    if (code == "0")
                    {
                        convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
                    }
                    else
                    {
                        convergence.Ask<IMessageDisplay>().ShowMessage(code);
                    }
                }, Debug.LogError, false);
        }

        #endregion
    }
}
