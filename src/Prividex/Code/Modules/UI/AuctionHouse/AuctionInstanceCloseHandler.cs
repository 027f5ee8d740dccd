/*
 * Answers the UI close call by asking the server to leave the auction. It fetches the exit URL
 * from AuctionInstancePathsProvider and reads the error attribute on the response root. An error
 * of "0" triggers a game-state recheck, while any other value or a failed fetch is only logged.
 */
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionInstanceCloseHandler : MonoBehaviour, ICloseCallUiResponder
    {
        private IXmlLoader xmlLoader;

        private void Start()
        {
            // RespondToCloseCall relies on this field, so a close call must not arrive before
            // Start has run.
            xmlLoader = MainConvergence.Ask<IXmlLoader>();
        }
        
        public void RespondToCloseCall()
        {
            xmlLoader.FetchAsync(MainConvergence.Ask<AuctionInstancePathsProvider>().ExitUrl,
                xDocument =>
                {
                    var errorCode = xDocument?.Root?.Attribute("error")?.Value;
                    // A null document or a missing attribute yields null, which takes the else
                    // branch and logs an empty error code.
                    if (errorCode == "0")
                    {
                        MainConvergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
                    }
                    else
                    {
                        Debug.LogError($"Could not exit Auction, sorry. Error: {errorCode}");
                    }
                },
                error =>
                {
                    Debug.LogError($"Could not exit Auction, sorry. Error: {error}");
                },
                false);
        }
    }
}
