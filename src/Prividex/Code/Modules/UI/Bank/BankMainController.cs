/*
 * Handles the bank game state. When the bank state begins, it parses the bank's initial data from
 * the current game model and opens the bank-with-inventory UI. When the state ends, it drops that
 * data. It also registers itself so other components can read the data through
 * IBankInitialDataProvider.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankMainController : MonoBehaviour, IBankInitialDataProvider
    {
        [SerializeField] private AbstractConvergence convergence;

        private IUiManager uiManager;
        private IGameModelProvider gameModelProvider;
        private IGameStateChangeNotifier gameStateChangeNotifier;

        /// <summary>
        /// Null before the first bank state begins and after each bank state ends.
        /// </summary>
        public IBankInitialData InitialData => initialData;

        private BankInitialData initialData;
        
        /// <summary>
        /// Registering in Awake, before any Start runs, lets other components find this provider
        /// through the convergence.
        /// </summary>
        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            // The null-conditional calls cover a destroy before Start has run, when no notifier
            // has been fetched yet.
            convergence?.Unregister(this);
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Bank, HandleStateCome);
            gameStateChangeNotifier?.RemoveStateGoneListener(GameStates.Bank, HandleStateGone);
        }

        /// <summary>
        /// Services are looked up in Start rather than Awake, after Awake registration has taken
        /// place.
        /// </summary>
        private void Start()
        {
            uiManager = convergence.Ask<IUiManager>();
            gameStateChangeNotifier = convergence.Ask<IGameStateChangeNotifier>();
            gameStateChangeNotifier
                .AddStateComeListener(GameStates.Bank, HandleStateCome);
            gameStateChangeNotifier
                .AddStateGoneListener(GameStates.Bank, HandleStateGone);
        }

        private void HandleStateCome()
        {
            // The game model is fetched fresh on each bank entry, so the parsed settings match the
            // current raw data.
            gameModelProvider = convergence.Ask<IGameModelProvider>();
            initialData = new BankInitialData(gameModelProvider.GetGameModel().RawData);
            // The data is assigned before the UI opens, so the opened UI can already read
            // InitialData.
            uiManager.OpenArbitraryUi(Uis.BankWithInventory);
        }

        private void HandleStateGone()
        {
            initialData = null;
        }
    }
}
