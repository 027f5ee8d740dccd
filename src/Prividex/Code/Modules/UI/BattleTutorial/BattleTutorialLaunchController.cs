/*
 * Opens the battle tutorial UI whenever the game enters the TutorialBattle state, and lets a chat
 * command ask for a game state recheck. Awake registers the component with the convergence
 * container. Start then resolves the UI manager and state notifier through it and subscribes to
 * the state, and OnDestroy undoes both.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.BattleTutorial
{
    internal class BattleTutorialLaunchController : MonoBehaviour, IJsLocFrameChatCommandResponder
    {
        [SerializeField]
        private AbstractConvergence convergence;
        private IUiManager uiManager;
        private IGameStateChangeNotifier gameStateChangeNotifier;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
            // Null-conditional because Start may never have run, which would leave the notifier
            // unset and nothing to unsubscribe.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.TutorialBattle, HandleStateCome);
        }

        private void Start()
        {
            uiManager = convergence.Ask<IUiManager>();
            gameStateChangeNotifier = convergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier.AddStateComeListener(GameStates.TutorialBattle, HandleStateCome);
        }

        private void HandleStateCome()
        {
            uiManager.OpenArbitraryUi(Uis.BattleTutorial);
        }

        public void RespondToJsLocFrameChatCommand() {
            // Only requests a state check; if that moves the game into TutorialBattle,
            // HandleStateCome opens the window.
            convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
        }
    }
}
