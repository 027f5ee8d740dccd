using Prividex.Code.Abstractions.GameStates;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    /// <summary>
    /// Opens the auction screen each time the game enters the BirjaUnion state.
    /// </summary>
    internal class AuctionHouseLaunchController : MonoBehaviour
    {
        [SerializeField] private AbstractUiConfig prefab;

        private IUiManager uiManager;

        private void Start()
        {
            // The manager is cached here because HandleStateCome needs it and has no other way to
            // reach it.
            uiManager = MainConvergence.Ask<IUiManager>();

            MainConvergence.Ask<IGameStateChangeNotifier>().AddStateComeListener(GameStates.BirjaUnion, HandleStateCome);
        }

        private void HandleStateCome()
        {
            uiManager.OpenUiByPrefab(prefab);
        }
    }
}
