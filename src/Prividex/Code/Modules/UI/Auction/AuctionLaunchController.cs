/*
 * Opens the Auction UI whenever the game enters the Auction state. Start resolves the UI manager
 * and the state notifier from the convergence and subscribes a handler, and OnDestroy removes that
 * handler.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Auction
{
    internal class AuctionLaunchController : MonoBehaviour
    {
        [SerializeField] private AbstractConvergence convergence;

        private IUiManager uiManager;
        private IGameStateChangeNotifier gameStateChangeNotifier;

        private void Start()
        {
            uiManager = convergence.Ask<IUiManager>();
            gameStateChangeNotifier = convergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier.AddStateComeListener(GameStates.Auction, HandleStateCome);
        }

        private void OnDestroy()
        {
            // The null-conditional covers destruction before Start has run, when no notifier has
            // been resolved yet.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Auction, HandleStateCome);
        }

        private void HandleStateCome() => uiManager.OpenArbitraryUi(Uis.Auction);
    }
}
