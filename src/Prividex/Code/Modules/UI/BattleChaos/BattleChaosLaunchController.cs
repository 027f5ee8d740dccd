/*
 * Opens the Battle Chaos screen whenever the game state notifier reports the Chaos state. It
 * registers with the convergence in Awake, fetches the UI manager and notifier only in
 * HandleAllReady, and subscribes there. OnDestroy unregisters and removes the state listener.
 */
#nullable enable
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.BattleChaos
{
    internal class BattleChaosLaunchController : MonoBehaviour, IAllReadyHandler
    {
        #region Unity Fields

        [SerializeField] private AbstractConvergence? convergence;

        #endregion
        
        #region Private Fields
        
        private IUiManager? uiManager;
        private IGameStateChangeNotifier? gameStateChangeNotifier;

        #endregion
        
        #region Unity Methods
        
        /// <summary>
        /// Registering lets the convergence call HandleAllReady later, and the services are only
        /// asked for then.
        /// </summary>
        private void Awake()
        {
            convergence!.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
            // The notifier is null if HandleAllReady never ran, in which case there is no listener
            // to remove.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Chaos, HandleRelevantStateCome);
        }

        #endregion
        
        #region Event Handlers
        
        private void HandleRelevantStateCome()
        {
            // The UI manager is set in HandleAllReady before the listener is added, so it is
            // present whenever this handler runs.
            uiManager!.OpenArbitraryUi(Uis.BattleChaos);
        }

        #endregion
        
        #region IAllReadyHandler
        
        public void HandleAllReady()
        {
            uiManager = convergence!.Ask<IUiManager>();
            gameStateChangeNotifier = convergence.Ask<IGameStateChangeNotifier>();
            
            gameStateChangeNotifier.AddStateComeListener(GameStates.Chaos, HandleRelevantStateCome);
        }
        
        #endregion
    }
}
