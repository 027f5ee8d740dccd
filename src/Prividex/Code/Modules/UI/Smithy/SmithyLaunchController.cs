/*
 * At Start it registers a listener for the Smithy game state, and when that state arrives it opens
 * the Smithy UI through the UI manager. OnDestroy removes that same listener.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace Prividex.Code.Modules.UI.Smithy
{
    internal class SmithyLaunchController : ConvergedMonoBehaviour
    {
        private IUiManager uiManager;
        private IGameStateChangeNotifier gameStateChangeNotifier;

        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
            gameStateChangeNotifier = Convergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier.AddStateComeListener(
                    Prividex.Code.Common.EnumsAndConstants.GameStates.Smithy,
                    HandleStateCome);
        }

        protected override void OnDestroy()
        {
            // The null-conditional covers an object that is destroyed before Start has assigned
            // the notifier.
            gameStateChangeNotifier?.RemoveStateComeListener(
                    Prividex.Code.Common.EnumsAndConstants.GameStates.Smithy,
                    HandleStateCome);
            base.OnDestroy();
        }

        private void HandleStateCome()
        {
            uiManager.OpenArbitraryUi(Uis.Smithy);
        }
    }
}
