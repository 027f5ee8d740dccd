/*
 * Keeps the client's game state in step with main data fetched from the server and tells the rest
 * of the program when it changes. ReadyUp starts a coroutine that waits for the main data
 * provider, loads top-level data into the shared GameModel and then raises OnReady.
 * HandleAllReady, authentication, battle checks, client reload events and the reload chat command
 * all lead into LoadMainData. Each successful load feeds GameModel.SetMainData, and the state
 * before and after that call decides which notifications go out to per-state listeners,
 * convergence responders and events. A server state the model cannot map starts a request to the
 * game's exit link.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.MainData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ComingSoon;
using Prividex.Code.Common.Interfaces.UI.Frame;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace Prividex.Code.Modules.MainModule
{
    internal class GameController : MonoBehaviour, IAllReadyHandler, IGameStateChangeNotifier, IGameModelProvider,
        IMustReadyOnApplicationStart, IReady, IGameStateChangeChecker, IClientEventReloadResponder, ILogoutResponder,
        IReloadFrameChatCommandResponder
    {
        #region Private Vars

        /// <summary>
        /// Serialized reference used both to register this controller and to look up every other
        /// service it talks to; Awake registers it and OnDestroy unregisters it.
        /// </summary>
        [SerializeField] private AbstractConvergence convergence;

        /// <summary>
        /// Created in Awake and handed out by GetGameModel; LoadMains fills this same instance, and
        /// each main-data load updates it.
        /// </summary>
        private GameModel model;
        private IMainDataProvider mainDataProvider;
        

        /// <summary>
        /// Per-state handler lists keyed by GameStates; Awake seeds an empty list for every enum
        /// value, so the Add and Remove methods can index without a key check.
        /// </summary>
        private Dictionary<GameStates, List<Action>> stateComeListeners;
        private Dictionary<GameStates, List<Action>> stateGoneListeners;
        private Dictionary<GameStates, List<Action>> stateNoChangeListeners;

        /// <summary>
        /// Set by RespondToClientEventReload and cleared at the end of HandleMainDataLoaded; a
        /// failed load leaves it set, so it applies to the next successful load.
        /// </summary>
        private bool isAfterClientEventReload = false;

        /// <summary>
        /// Assigned inside LoadMains after the main data provider is ready; LoadMainData and its
        /// callbacks use it, so a state check needs ReadyUp to have reached that point.
        /// </summary>
        private IGlobalPreloader globalPreloader;
        /// <summary>
        /// Becomes true in HandleAllReady; until then HandleAuthentication ignores logins.
        /// </summary>
        private bool isAllReady = false;

        #endregion

        #region Events

        public event OnGameStateChangeDelegate OnGameStateChange;

        public event OnGameStateAfterClientEventReloadDelegate OnGameStateAfterClientEventReload;

        public event Action OnReady;

        #endregion

        public bool IsReady { get; private set; }

        #region Unity Lifecycle

        private void Awake()
        {
            convergence.Register(this);

            model = ScriptableObject.CreateInstance<GameModel>();

            stateComeListeners = new Dictionary<GameStates, List<Action>>();
            stateGoneListeners = new Dictionary<GameStates, List<Action>>();
            stateNoChangeListeners = new Dictionary<GameStates, List<Action>>();

            // Enum.GetValues yields each defined member, so every GameStates value gets its three
            // lists.
            var allStates = new List<GameStates>((GameStates[]) Enum.GetValues(typeof(GameStates)));

            foreach (var state in allStates)
            {
                stateComeListeners.Add(state, new List<Action>());
                stateGoneListeners.Add(state, new List<Action>());
                stateNoChangeListeners.Add(state, new List<Action>());
            }
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        private void Start()
        {
            mainDataProvider = convergence.Ask<IMainDataProvider>();

            // Battle reports feed HandleBattleCheck, which only reloads when the client is not
            // already in Battle.
            convergence.Ask<IBattleCheck>().OnBattleStateCheck += HandleBattleCheck;
            
            var authentication = convergence.Ask<IAuthentication>();
            
            // Authentication is optional here; without it, logins never reach
            // HandleAuthentication.
            if (authentication != null)
            {
                authentication.OnAuthenticated += HandleAuthentication;
            }
        }

        #endregion

        #region Interface Implementations

        public void ReadyUp()
        {
            StartCoroutine(LoadMains());
        }

        /// <summary>
        /// Polls once per frame until the provider reports ready, then puts LoadBegin and LoadEnd
        /// on the preloader around the top-data load. The callback may arrive on any later frame;
        /// topDataLoaded is its only link back to this coroutine, so IsReady and OnReady come
        /// strictly after the model holds the top data.
        /// </summary>
        private IEnumerator LoadMains()
        {
            while (!mainDataProvider.IsReady)
            {
                yield return null;
            }

            globalPreloader = convergence.Ask<IGlobalPreloader>();
            
            globalPreloader.LoadBegin();

            var topDataLoaded = false;
            
            mainDataProvider.LoadTopDataAsync((data) =>
            {
                model.ShopLink = data.ShopLink;
                model.ShopIconTimeShop = data.ShopIconTimeShop;
                model.AuctionLink = data.AuctionLink;
                model.MigrationLink = data.MigrationLink;
                model.MigrationText = data.MigrationText;
                model.SmithyLink = data.SmithyLink;
                model.ClanLink = data.ClanLink;
                model.MedalsLink = data.MedalsLink;
                model.SpellsLink = data.SpellsLink;
                model.ChatLink = data.ChatLink;
                model.SlotsAndDailyBonusesLink = data.SlotsAndDailyBonusesLink;
                model.FilesLink = data.FilesLink;
                model.ItemsInfoLink = data.ItemsInfoLink;
                model.PreloaderStyle = data.PreloaderStyle;
                model.Season = data.Season;
                model.Language = data.Language;
                model.SoundThemeIndex = data.SoundThemeIndex;
                model.SoundThemeData = data.SoundThemeData;
                model.SoundPath = data.SoundPath;
                model.SoundThemeIndexXml = data.SoundThemeIndexXml;
                model.LocID = data.LocID;
                model.InCombat = data.InCombat;
                model.LocalizationLink = data.LocalizationLink;
                model.OtherMenusLink = data.OtherMenusLink;
                model.SocNetShop = data.SocNetShop;
                model.BattleChipsXmlString = data.BattleChipsXmlString;
                model.GooglePurchaseUrl = data.GooglePurchaseUrl;
                model.AppGalleryPurchaseUrl = data.AppGalleryPurchaseUrl;
                model.SteamPurchaseUrl = data.SteamPurchaseUrl;

                // Each bonus responder learns whether free slot rolls exist: a count of 3 gives
                // true, 0 gives false.
                var bonusAvailabilityChangeResponders =
                    convergence.AskAll<IBonusAvailabilityChangeResponder>();

                bonusAvailabilityChangeResponders.ForEach(
                    (responder) => responder.RespondToBonusAvailabilityChange(data.SlotsFreeRollsCount > 0));

                topDataLoaded = true;
            });

            while (!topDataLoaded)
            {
                yield return null;
            }

            globalPreloader.LoadEnd();

            // IsReady is set before OnReady fires, so handlers that read it see true.
            IsReady = true;

            OnReady?.Invoke();
        }

        /// <summary>
        /// Logins before HandleAllReady are ignored, because HandleAllReady runs the first check
        /// itself.
        /// </summary>
        private void HandleAuthentication()
        {
            if (isAllReady) CheckGameStateChange();
        }

        /// <summary>
        /// Resets the model to GameStates.None without a server request; if the state was already
        /// None, nobody is notified.
        /// </summary>
        public void RespondAfterLogout()
        {
            var previousState = model.GameState;
            model.ClearGameState();
            var currentState = model.GameState;

            if (currentState != previousState)
            {
                NotifyAboutNewGameState(previousState, currentState);
            }
        }

        /// <summary>
        /// Only a switch into battle triggers a reload; a report of not being in battle, or one
        /// while already in Battle, does nothing.
        /// </summary>
        private void HandleBattleCheck(bool isInBattle)
        {
            if (isInBattle && model.GameState != GameStates.Battle)
            {
                CheckGameStateChange();
            }
        }


        public IGameModel GetGameModel()
        {
            return model;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Enables authentication-driven checks and runs the first state check.
        /// </summary>
        public void HandleAllReady()
        {
            isAllReady = true;

            CheckGameStateChange();
        }

        #region State Listeners

        /**
         * Called after checking the current state. It will be called even when the current state stayed the same!
         **/
        public void AddStateNoChangeListener(GameStates stateToListen, Action stateNoChangeHandler)
        {
            stateNoChangeListeners[stateToListen].Add(stateNoChangeHandler);
        }

        /**
         * Called after checking the current state AND the current state become true after not being so.
         **/
        public void AddStateComeListener(GameStates stateToListen, Action stateComeHandler)
        {
            stateComeListeners[stateToListen].Add(stateComeHandler);
        }

        /**
         * Called after checking the current state AND the current state become false after being so before.
         **/
        public void AddStateGoneListener(GameStates stateToListen, Action stateGoneHandler)
        {
            stateGoneListeners[stateToListen].Add(stateGoneHandler);
        }

        /// <summary>
        /// List.Remove drops only the first matching delegate, so a handler added twice must be
        /// removed twice.
        /// </summary>
        public void RemoveStateNoChangeListener(GameStates stateToStopListeningTo, Action stateNoChangeHandler)
        {
            stateNoChangeListeners[stateToStopListeningTo].Remove(stateNoChangeHandler);
        }

        public void RemoveStateComeListener(GameStates stateToStopListeningTo, Action stateComeHandler)
        {
            stateComeListeners[stateToStopListeningTo].Remove(stateComeHandler);
        }

        public void RemoveStateGoneListener(GameStates stateToStopListeningTo, Action stateGoneHandler)
        {
            stateGoneListeners[stateToStopListeningTo].Remove(stateGoneHandler);
        }

        #endregion

        #endregion

        #region Reload / Load Listeners

        /// <summary>
        /// Every trigger funnels here, and each call starts its own main-data load.
        /// </summary>
        public void CheckGameStateChange()
        {
            this.Trace(LogType.Log, "Game state check received. Checking...");

            LoadMainData();
        }

        public void RespondToClientEventReload()
        {
            this.Trace(LogType.Log, "CE_RELOAD event happened. Checking Game State change...");

            isAfterClientEventReload = true;

            LoadMainData();
        }

        /// <summary>
        /// Opens the preloader, and both outcomes close it: success through HandleMainDataLoaded,
        /// failure in the error callback.
        /// </summary>
        private void LoadMainData()
        {
            globalPreloader.LoadBegin();

            mainDataProvider.LoadMainDataAsync(
                HandleMainDataLoaded,
                error =>
                {
                    globalPreloader.LoadEnd();

                    var errorHandler = convergence.Ask<IMessageDisplay>();

                    // The %errorText% placeholder in the localized template is replaced by the
                    // provider's error text, and CheckGameStateChange is passed as the message
                    // callback, so the load is retried when that callback runs.
                    var errorHandlerConnectionText =
                        convergence.Ask<IRawLocalizationDataProvider>()
                            .GetLocalizedString("common.FatalErrorDialog_connection_failure");

                    errorHandler.ShowMessage(errorHandlerConnectionText.Replace("%errorText%", error),
                        CheckGameStateChange);
                }
            );
        }

        /// <summary>
        /// Compares the model state before and after SetMainData to choose between change and
        /// no-change notifications; after a client reload, the after-reload notification follows
        /// either way.
        /// </summary>
        private void HandleMainDataLoaded(IMainData data)
        {
            globalPreloader.LoadEnd();

            var stageBeforeChecking = model.GameState;

            // SetMainData returns false only when the server's state string has no mapping, and
            // the model is then already Unknown.
            var alreadyHadData = model.SetMainData(data);

            var stageAfterChecking = model.GameState;

            // Moving from MainSquare to an unmapped state counts as a change, so listeners see
            // MainSquare to Unknown before the exit flow below starts.
            if (stageAfterChecking != stageBeforeChecking)
            {
                NotifyAboutNewGameState(stageBeforeChecking, stageAfterChecking);
            }
            else
            {
                this.Trace(LogType.Log, "Game State did not change. It is still", stageAfterChecking);

                NotifyAboutGameStateNotChanged(stageAfterChecking);
            }

            if (isAfterClientEventReload)
            {
                NotifyAboutGameStateAfterClientEventReload(stageBeforeChecking, stageAfterChecking);
            }

            // An unmapped state is left through the exit link. The value of the param named
            // ExitLnk under left_frame/fv is read from the raw XML; once the coming-soon callback
            // runs, it is unescaped, appended to the main host URL and fetched.
            if (!alreadyHadData)
            {
                var exitLink = model.RawData?.Root?
                    .Element("left_frame")?
                    .Element("fv")?
                    .Elements("param")
                    .ToList()
                    .Find(element => element?.Element("name")?.Value == "ExitLnk")?
                    .Element("value")?.Value;


                convergence.Ask<IComingSoonManager>().ShowComingSoonText(() =>
                {
                    var fullExitLink = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() +
                                       UnityWebRequest.UnEscapeURL(exitLink);

                    convergence.Ask<IXmlLoader>().FetchAsync(
                        fullExitLink,
                        HandleExitResponse,
                        ThrowUnrecognizedState,
                        false);
                });
            }

            // Cleared last, so both notification paths above still see the reload flag.
            isAfterClientEventReload = false;
        }

        /// <summary>
        /// Serves as the fetch error callback, so failing to reach the exit link ends in an
        /// exception.
        /// </summary>
        internal static void ThrowUnrecognizedState(string error)
        {
            throw new Exception("Could not exit from unrecognized state, sorry. Error: " + error);
        }

        /// <summary>
        /// Only a root error attribute of exactly 0 counts as success and re-checks the state; any
        /// other value, or a missing attribute, throws.
        /// </summary>
        private void HandleExitResponse(XDocument xDocument)
        {
            var error = xDocument?.Root?
                .Attribute("error")?.Value;

            if (error == "0")
            {
                CheckGameStateChange();
            }
            else
            {
                throw new Exception("Could not exit from unrecognized state, sorry. Error: " + error);
            }
        }

        private void NotifyAboutGameStateNotChanged(GameStates stateNow)
        {
            this.Trace(LogType.Log, "Game State not changed! It's still", stateNow);

            // Iterates over a ToList copy, so handlers may add or remove listeners for this state
            // without breaking the loop.
            stateNoChangeListeners[stateNow].ToList().ForEach((handler) => handler.Invoke());

            var noChangeResponders = convergence.AskAll<IGameStateNoChangeResponder>();

            foreach (var noChangeResponder in noChangeResponders)
            {
                noChangeResponder.RespondToGameStateNoChange(stateNow);
            }
        }

        /// <summary>
        /// Order is fixed: convergence responders first, then gone handlers for the old state, then
        /// come handlers for the new one, and the OnGameStateChange event last.
        /// </summary>
        private void NotifyAboutNewGameState(GameStates stateWas, GameStates stateNow)
        {
            this.Trace(LogType.Log, "New Game State! It's", stateNow, "time! (was", stateWas + ")");

            var gameStateChangeResponders = convergence.AskAll<IGameStateChangeResponder>();

            foreach (var gameStateChangeResponder in gameStateChangeResponders)
            {
                gameStateChangeResponder.RespondToGameStateChange(stateWas, stateNow);
            }

            stateGoneListeners[stateWas].ToList().ForEach((handler) => handler.Invoke());
            stateComeListeners[stateNow].ToList().ForEach((handler) => handler.Invoke());

            OnGameStateChange?.Invoke(stateWas, stateNow);
        }

        /// <summary>
        /// Runs on every successful load after a client reload, whether or not the state changed;
        /// the event fires before the convergence responders.
        /// </summary>
        private void NotifyAboutGameStateAfterClientEventReload(GameStates stateWas, GameStates stateNow)
        {
            this.Trace(LogType.Log,
                string.Format("Notifying about game state after CE_RELOAD. State was '{0}' and became '{1}.", stateWas,
                    stateNow));

            OnGameStateAfterClientEventReload?.Invoke(stateWas, stateNow);

            var gameStateAfterClientEventReloadResponders =
                convergence.AskAll<IGameStateAfterClientEventReloadResponder>();

            foreach (var gameStateAfterClientEventReload in gameStateAfterClientEventReloadResponders)
            {
                gameStateAfterClientEventReload.RespondToGameStateAfterClientEventReload(stateWas, stateNow);
            }
        }

        /// <summary>
        /// The reload chat command is handled the same as any other state check.
        /// </summary>
        public void RespondToReloadFrameChatCommand()
        {
            CheckGameStateChange();
        }

        #endregion
    }
}
