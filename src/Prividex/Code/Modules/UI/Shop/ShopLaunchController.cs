/*
 * Opens the shop UI each time the game enters the Shop state. Start fetches both services from the
 * convergence and subscribes the handler there, so the handler can only run after the services
 * exist. OnDestroy removes the same handler.
 */
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace Prividex.Code.Modules.UI.Shop
{
    internal class ShopLaunchController : MonoBehaviour
    {
        [SerializeField]
        private AbstractConvergence convergence;

        private IUiManager uiManager;
        private IGameStateChangeNotifier gameStateChangeNotifier;


        private void Start()
        {
            uiManager = convergence.Ask<IUiManager>();
            gameStateChangeNotifier = convergence.Ask<IGameStateChangeNotifier>();
            // The shop opens on every entry into the Shop state, not only the first.
            gameStateChangeNotifier.AddStateComeListener(GameStates.Shop, HandleStateCome);
        }

        private void OnDestroy()
        {
            // The null check covers destruction before Start ran, when the notifier was never
            // fetched.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Shop, HandleStateCome);
        }

        private void HandleStateCome()
        {
            uiManager.OpenArbitraryUi(Uis.Shop);
        }
    }
}
