/*
 * Listens for the game entering the auction state and opens the configured UI prefab through the
 * UI manager on each entry.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    /// <summary>
    /// Opens the auction screen each time the game enters the auction state.
    /// </summary>
    internal class AuctionHouseLaunchController : MonoBehaviour
    {
        [SerializeField] private AbstractUiConfig prefab;

        private IUiManager uiManager;
        private IGameStateChangeNotifier gameStateChangeNotifier;

        private void Start()
        {
            // Both services are resolved in Start, so they must already be registered with
            // MainConvergence before this component's first frame.
            uiManager = MainConvergence.Ask<IUiManager>();

            gameStateChangeNotifier = MainConvergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier.AddStateComeListener(GameStates.Auction, HandleStateCome);
        }

        private void OnDestroy()
        {
            // The null check covers an object destroyed before Start ran, when no listener was
            // ever added.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Auction, HandleStateCome);
        }

        private void HandleStateCome()
        {
            uiManager.OpenUiByPrefab(prefab);
        }
    }
}
