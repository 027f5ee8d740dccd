/*
 * Opens the graveyard screen through the UI manager when the game enters the Cemetery state and
 * closes it when that state ends, listening to the state-change notifier from Start until
 * OnDestroy.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Graveyard
{
    internal class GraveyardMainController : MonoBehaviour
    {
        [SerializeField]
        private GraveyardInstance prefab;

        private IUiManager uiManager;
        private GraveyardInstance instance;
        private IGameStateChangeNotifier gameStateChangeNotifier;

        private void Start()
        {
            uiManager = MainConvergence.Ask<IUiManager>();
            gameStateChangeNotifier = MainConvergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier.AddStateComeListener(GameStates.Cemetery, HandleStateCome);
            gameStateChangeNotifier.AddStateGoneListener(GameStates.Cemetery, HandleStateGone);
        }

        private void OnDestroy()
        {
            // Null-conditional calls cover a destroy that happens before Start has set the
            // notifier.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Cemetery, HandleStateCome);
            gameStateChangeNotifier?.RemoveStateGoneListener(GameStates.Cemetery, HandleStateGone);
        }

        private void HandleStateCome()
        {
            instance = uiManager.OpenUiByPrefab(prefab);
        }

        private void HandleStateGone()
        {
            // Closes the screen only if the UI manager still reports it open, then drops the
            // reference.
            if (uiManager.IsUiInstanceOpen(instance.gameObject))
            {
                uiManager.CloseUiInstance(instance.gameObject);
            }

            instance = null;
        }
    }
}
