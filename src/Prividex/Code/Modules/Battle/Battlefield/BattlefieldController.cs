/*
 * Runs the client side of a chip-grid battle. It builds the battlefield object, keeps the field
 * and participant models in step with server commands and events, and reports what happened
 * through C# events, Convergence responders and the battle events dispatcher. A handshake, F10,
 * the view's refresh button, EjectEject or either model's emergency event leads to StartOrRestart.
 * That method tears down any running battle, builds a new field from the game state data and asks
 * the server for the client list and the field. Server replies arrive through handlers registered
 * with the command dispatcher, and most of them enqueue coroutines on the QueueProcessor, so model
 * changes and their animation waits run one after another in arrival order. Two flags gate that
 * flow: haveClientListInfo must be set by a client list containing the user, and haveFieldInfo by
 * a field reply, before most events are applied; ActuallyShutdown resets both along with
 * everything else.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions;
using Prividex.Code.Modules.Battle.Battlefield.Notifications;
using Prividex.Code.Modules.Battle.Battlefield.Participants;
using Prividex.Code.Modules.BugReporterProxy.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using VelroLix.Chat.Interfaces;
using VelroLix.Markup;
using UniRx;
using UnityEngine;

#endregion Usings

namespace Prividex.Code.Modules.Battle.Battlefield {
    /// <summary>
    /// Exposes its models, queue and notifications through the listed interfaces. RequireComponent
    /// makes Unity add a QueueProcessor to the same GameObject; Awake fetches it with GetComponent,
    /// and it orders most of the battle work done here.
    /// </summary>
    [RequireComponent(typeof(QueueProcessor))]
    internal class BattlefieldController : ConvergedMonoBehaviour,
        IIsBattleRunning,
        IBattleOverNotifier, IStateStorageChangeArriveNotifier, ISpellsListArriveNotifier, ISpellBlockNotifier,
        IPlayAbilityAnimationInstructor, IBattleQueueProcessorProvider, IClientDisqualifiedNotifier,
        IBattleClientDeadNotifier, IOpponentChangeNotifier, IGameModeChangeNotifier, INewBattlefieldNotifier,
        ISpellCastNotifier, IBattlefieldDestroyNotifier, IGetChipTypeByPosition, IBuffAddAndEndNotifier,
        IExtendedClientDataProcessedNotifier, IClientAddRemoveNotifier, IBattleModelProvider, IBattleNotificationsDispatcher,
        IStatusCommandProcessedNotifier, IBattleTurnChangeNotifier, IAllBattleParticipantsModelProvider, IBattleParticipantsIdsChangeNotifier,
        IBattleEmergencyCatapulta {
        #region Fields

        /// <summary>
        /// Prefab that MakeField instantiates for a small field when the player's race is Human.
        /// The small Dwarf prefab covers Dwarf, and the large prefab covers every size other than
        /// Small regardless of race.
        /// </summary>
        [SerializeField]
        private GameObject smallHumanBattlefieldPrefab;

        [SerializeField]
        private GameObject smallDwarfBattlefieldPrefab;

        [SerializeField]
        private GameObject largeBattlefieldPrefab;

        /// <summary>
        /// Source of chat JavaScript actions. Start subscribes to its reactive value and asks for a
        /// game state check whenever an action's parameters include battle_ended.
        /// </summary>
        [SerializeField]
        private JsActionReactiveValueSubscriberInterfaceInterfaceContainer chatJsActions;

        /// <summary>
        /// Grid, turn, timer and interaction state for the current battle. It is created once in
        /// Awake and cleared, not recreated, on shutdown, so every new battlefield view is handed
        /// this same instance.
        /// </summary>
        private BattlefieldModel battlefieldModel;
        /// <summary>
        /// Participant data such as the left and right fore ids and the game mode. It is shared the
        /// same way as battlefieldModel with each new AllBattleParticipantsView.
        /// </summary>
        private AllBattleParticipantsModel allBattleParticipantsModel;
        /// <summary>
        /// BattlefieldView component of currentBattlefield. It is replaced on each MakeField and
        /// told to Shutdown before its GameObject is destroyed.
        /// </summary>
        private BattlefieldView battlefieldView;
        private IBattleCommandsSender battleCommandsSender;
        private ITweener tweener;
        /// <summary>
        /// Running turn-timer tween. TweenTurnTimer kills it before starting another, and its own
        /// OnComplete kills it and sets this back to null.
        /// </summary>
        private ITween timerTween;
        private ITextureProvider textureProvider;
        private IBattleAvatarsPathProvider paths;
        private IMouseCursorController targeter;
        /// <summary>
        /// Root of the instantiated battlefield prefab. It is null between ActuallyShutdown and the
        /// next MakeField, which PerformGameOver and ActuallyShutdown both check.
        /// </summary>
        private GameObject currentBattlefield;
        private QueueProcessor queue;
        /// <summary>
        /// Battle id last taken from a status command or a Status event. A Status event carrying a
        /// different nonzero id triggers a fresh GetField request; shutdown resets it to 0.
        /// </summary>
        private int trueCurrentBattleId;
        private IBattleGameStateData battleGameStateData;
        /// <summary>
        /// Single DontYield instance created in Awake. Several queued coroutines yield it in place
        /// of a wait object, and its handling belongs to QueueProcessor.
        /// </summary>
        private QueueProcessor.DontYield dontYield;
        private IUiManager uiManager;
        /// <summary>
        /// Waiting screen opened by StartOrRestart. TryToCloseBattleWaitingUi closes it when the
        /// field first initializes, on a game over, or on shutdown.
        /// </summary>
        private GameObject battleWaitingUi;
        /// <summary>
        /// Set by the first game-over path in HandleEventCommand, so later death, disqualification,
        /// disband or disconnect events in the same battle do not queue a second game over. Only
        /// ActuallyShutdown clears it.
        /// </summary>
        private bool isGameOverAlreadyBeingHandled;
        /// <summary>
        /// Set by StartOrRestart and cleared by the first successful field reply after sending its
        /// follow-up requests: status, plus a client list request when the field was already known.
        /// </summary>
        private bool needToRequestInitials;
        /// <summary>
        /// Set once a field reply with nonzero size has been handled. While false, field changes,
        /// Status events and Prompts events are dropped.
        /// </summary>
        private bool haveFieldInfo;
        /// <summary>
        /// Set when a client list that contains this user arrives. While false, status commands,
        /// client info and every event after the game-over checks are ignored.
        /// </summary>
        private bool haveClientListInfo;
        /// <summary>
        /// Cached 0.5 second wait reused by each client info retry, so repeated retries do not
        /// allocate new WaitForSeconds objects.
        /// </summary>
        private WaitForSeconds waitForClientInfoRequestRepeat;

        #endregion Fields

        #region Events

        /// <summary>
        /// Each event is raised with ?.Invoke from a handler or a queued coroutine as the matching
        /// server data is applied, so having no subscribers is allowed.
        /// </summary>
        public event Action<BattleOverReasons> OnBattleOver;
        public event Action<InstantNotificationData> OnInstantNotificationFromServer;
        public event BattleTurnChange OnBattleTurnChange;
        public event Action<int> OnLeftParticipantIdChange;
        public event Action<int> OnRightParticipantIdChange;
        public event Action OnStatusCommandProcessed;
        public event Action<int> OnClientAdded;
        public event Action<int> OnClientRemoved;
        public event Action<int> OnClientDead;
        public event Action<int> OnClientDisqualified;
        public event Action<ExtendedClientData> OnExtendedClientDataProcessed;
        public event Action<BuffAddedData> OnBuffAdded;
        public event Action<BuffEndedData> OnBuffEnded;
        public event Action<GameObject> OnNewBattlefield;
        public event Action OnBattlefieldDestroy;
        public event Action OnGameModeChange;
        public event Action OnOpponentChange;
        public event Action<SpellCastData> OnSpellCast;
        public event Action<StateStorageChangeData> OnStateStorageChangeArrive;
        public event Action<PlayAnimationData> OnPlayAnimationInstruction;
        public event Action<BlockSpellData> OnBlockSpellDataInstruction;
        public event Action<CommandSpellsList> OnSpellsListArrive;

        #endregion Events

        #region Properties

        /// <summary>
        /// True from StartOrRestart until ActuallyShutdown. Calling StartOrRestart again while it
        /// is true first shuts the current battle down.
        /// </summary>
        public bool IsRunning { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the state that lives for the whole component lifetime; the Convergence services
        /// are fetched later, in Start.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            waitForClientInfoRequestRepeat = new WaitForSeconds(0.5f);

            dontYield = new QueueProcessor.DontYield();

            battlefieldModel = ScriptableObject.CreateInstance<BattlefieldModel>();

            // Either model can raise its emergency event. The handler ignores the error value and
            // rebuilds the whole battle through StartOrRestart.
            battlefieldModel.OnEmergencyCatapulta += error => {
                                                         StartOrRestart();
                                                     };

            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, Awake, battlefieldModel");
            // -1 means no turn has been seen yet. ProcessStatusData fires a turn change only when
            // the old value is not -1, so the first status after creation does not count as a turn
            // change.
            battlefieldModel.TurnNumber = -1;

            allBattleParticipantsModel = ScriptableObject.CreateInstance<AllBattleParticipantsModel>();

            allBattleParticipantsModel.OnEmergencyCatapulta += error => {
                                                                   StartOrRestart();
                                                               };

            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, Awake, allBattleParticipantsModel");

            queue = GetComponent<QueueProcessor>();
            MyAssert.IsNotNull(queue, "BattlefieldController, Awake, queue");
            // The start and end events both call the same method, which copies
            // queue.IsQueueInProcess into the model, so the model reflects whether queued work is
            // running.
            queue.OnQueueProcessStart += UpdateModelQueueState;
            queue.OnQueueProcessEnd += UpdateModelQueueState;
        }

        private void UpdateModelQueueState() {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, UpdateModelQueueState, battlefieldModel");
            MyAssert.IsNotNull(queue, "BattlefieldController, UpdateModelQueueState, queue");

            battlefieldModel.IsQueueInProcess = queue.IsQueueInProcess;
        }

        /// <summary>
        /// Resolves services from Convergence and registers the battle command handlers. The battle
        /// itself starts only when the handshake notifier, F10 or another restart trigger calls
        /// StartOrRestart. The handlers registered here only react to replies; requests are sent
        /// from StartOrRestart and from the handlers' own retries.
        /// </summary>
        private void Start() {
            MyAssert.IsNotNull(Convergence, "BattlefieldController, Start, Convergence");

            var handshakeSuccessNotifier = Convergence.Ask<IBattleHandshakeSuccessNotifier>();
            MyAssert.IsNotNull(handshakeSuccessNotifier, "BattlefieldController, Start, handshakeSuccessNotifier");

            handshakeSuccessNotifier.OnHandshakeSuccess += HandleHandshakeSuccess;

            uiManager = Convergence.Ask<IUiManager>();
            MyAssert.IsNotNull(uiManager, "BattlefieldController, Start, uiManager");

            tweener = Convergence.Ask<ITweener>();
            MyAssert.IsNotNull(tweener, "BattlefieldController, Start, tweener");

            battleCommandsSender = Convergence.Ask<IBattleCommandsSender>();
            MyAssert.IsNotNull(battleCommandsSender, "BattlefieldController, Start, battleCommandsSender");

            textureProvider = Convergence.Ask<ITextureProvider>();
            MyAssert.IsNotNull(textureProvider, "BattlefieldController, Start, textureProvider");

            paths = Convergence.Ask<IBattleAvatarsPathProvider>();
            MyAssert.IsNotNull(paths, "BattlefieldController, Start, paths");

            targeter = Convergence.Ask<IMouseCursorController>();
            MyAssert.IsNotNull(targeter, "BattlefieldController, Start, targeter");

            var notificationsDispatcher = Convergence.Ask<IBattleNotificationsDispatcher>();
            notificationsDispatcher.OnInstantNotificationFromServer += HandleInstantNotificationFromServer;

            var shutdownInstructor = Convergence.Ask<IBattleShutdownInstructor>();

            // Shutdown is enqueued rather than run at once, so it runs after the queued work
            // already ahead of it. ActuallyShutdown then stops and clears the queue itself.
            shutdownInstructor.OnBattleShutdownInstruction += () => {
                                                                  this.Trace("#### Shutting down.");
                                                                  MyAssert.IsNotNull(queue, "BattlefieldController, Start, queue");
                                                                  queue.Enqueue(PerformShutdown());
                                                              };

            MyAssert.IsNotNull(chatJsActions, "BattlefieldController, Start, chatJsActions");
            MyAssert.IsNotNull(chatJsActions.Interface, "BattlefieldController, Start, Interface");
            MyAssert.IsNotNull(chatJsActions.Interface.ReactiveValue, "BattlefieldController, Start, ReactiveValue");

            // Each chat JS action is checked for a battle_ended parameter. When that parameter is
            // present, the game state checker is asked to re-evaluate, and no battle state is
            // touched here.
            chatJsActions.Interface.ReactiveValue.Subscribe(eventData => {
                                                                MyAssert.IsNotNull(eventData, "BattlefieldController, OnJsAction, eventData");
                                                                MyAssert.IsNotNull(eventData.Parameters, "BattlefieldController, OnJsAction, Parameters");

                                                                var isBattleEnded = eventData.Parameters.ToList().Contains("battle_ended");

                                                                if (isBattleEnded) {
                                                                    MyAssert.IsNotNull(Convergence, "BattlefieldController, OnJsAction, Convergence");
                                                                    var gameStateChangeChecker = Convergence.Ask<IGameStateChangeChecker>();
                                                                    MyAssert.IsNotNull(gameStateChangeChecker, "BattlefieldController, OnJsAction, gameStateChangeChecker");
                                                                    gameStateChangeChecker.CheckGameStateChange();
                                                                }
                                                            }
            );

            var battleCommandsDispatcher = Convergence.Ask<IBattleCommandsDispatcher>();
            MyAssert.IsNotNull(battleCommandsDispatcher, "BattlefieldController, Start, battleCommandsDispatcher");

            // Handlers run as commands arrive. Most enqueue coroutines, but HandleTurnsLeftCommand
            // writes the model directly and HandleEventCommand queues only some of its work.
            battleCommandsDispatcher.AddCommandHandler<CommandInit>(HandleInitCommand);
            battleCommandsDispatcher.AddCommandHandler<CommandStatus>(HandleStatusCommand);
            battleCommandsDispatcher.AddCommandHandler<CommandClientList>(HandleClientListCommand);
            battleCommandsDispatcher.AddCommandHandler<CommandGetField>(HandleGetFieldCommand);
            battleCommandsDispatcher.AddCommandHandler<CommandEvent>(HandleEventCommand);
            battleCommandsDispatcher.AddCommandHandler<CommandClientInfo>(HandleClientInfoCommand);
            battleCommandsDispatcher.AddCommandHandler<CommandTurnsLeft>(HandleTurnsLeftCommand);
            // Spell lists have no named handler; each one is queued through DispatchSpellsList so
            // it stays in order with the other queued work.
            battleCommandsDispatcher.AddCommandHandler<CommandSpellsList>(command => queue.Enqueue(DispatchSpellsList(command)));

            // MyUpdate is called through the registry rather than Unity's Update, and it only
            // watches for F10.
            var myUpdateRegistry = Convergence.Ask<IMyUpdateRegistry>();
            myUpdateRegistry.RegisterUpdateFunction(MyUpdate);
        }

        private void MyUpdate() {
            // F10 forces a full restart of the battle, the same path a handshake takes.
            if (Input.GetKeyDown(KeyCode.F10)) {
                StartOrRestart();
            }
        }

        private void HandleHandshakeSuccess() {
            this.Trace("#### Handshake Successful.");

            StartOrRestart();
        }

        /// <summary>
        /// Public entry point for a forced restart from outside; it does the same thing as the
        /// emergency handlers wired in Awake.
        /// </summary>
        public void EjectEject() {
            StartOrRestart();
        }

        /// <summary>
        /// Builds a battle from scratch: it stops a running one, reloads IBattleGameStateData,
        /// configures the model, instantiates the field and sends the two initial requests. The
        /// replies drive everything after that. The client list reply sets haveClientListInfo and
        /// the field reply builds the chips, in whichever order they arrive.
        /// </summary>
        private void StartOrRestart() {
            if (IsRunning) {
                ActuallyShutdown();
            }

            // Both readiness flags are cleared even when nothing was running, so everything gated
            // on them waits for the replies to the requests sent below.
            haveFieldInfo = false;
            haveClientListInfo = false;

            var stateDataProvider = Convergence.Ask<IBattleGameStateDataProvider>();
            MyAssert.IsNotNull(stateDataProvider, "BattlefieldController, HandleHandshakeSuccess, stateDataProvider");
            battleGameStateData = stateDataProvider.GetStateData();

            // Without state data there is no battle to show. Shutdown runs even when nothing was
            // running, which still stops the queue and clears the models and flags.
            if (battleGameStateData == null) {
                ActuallyShutdown();
                return;
            }

            // Sizes are set before MakeField because MakeField picks the prefab from
            // battlefieldModel.Size, and the chip sprites below are also looked up by that size.
            battlefieldModel.SetSizes(battleGameStateData.FieldWidth, battleGameStateData.FieldHeight);
            battlefieldModel.AprilJoke = battleGameStateData.AprilJoke;
            battlefieldModel.UserId = battleGameStateData.UserId;
            battlefieldModel.GameId = battleGameStateData.GameId;

            var battleChipsAtlassing = Convergence.Ask<BattleChipsAtlassing>();
            this.Trace(string.Format("Battle Diagnostics. Battlefield size: {0}. ChipsSprites from atlassing are not null: {1}", battlefieldModel.Size, battleChipsAtlassing.GetChipSprites(battlefieldModel.Size) != null));

            battlefieldModel.ChipsSprites = battleChipsAtlassing.GetChipSprites(battlefieldModel.Size);
            // Base location for streaming battle effect files, formed by appending a fixed
            // relative path to the main host URL.
            battlefieldModel.StreamingBattleEffectsUrl = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "files/unity/external_streaming_assets/battle_effects/";

            MakeField();

            // Makes the first successful field reply send the status request; a repeat field reply
            // also sends a client list request.
            needToRequestInitials = true;

            MyAssert.IsNotNull(Convergence, "BattlefieldController, HandleHandshakeSuccess, Convergence");

            // The shutdown above leaves IsRunning false here, so a start that gets this far marks
            // the battle running and replaces any open waiting UI with a fresh one.
            if (IsRunning == false) {
                IsRunning = true;

                MyAssert.IsNotNull(uiManager, "BattlefieldController, HandleHandshakeSuccess, uiManager");
                TryToCloseBattleWaitingUi();
                battleWaitingUi = uiManager.OpenArbitraryUi(Uis.BattleWaiting);
            }

            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, HandleHandshakeSuccess, allBattleParticipantsModel");
            // The local user becomes the left fore participant, and listeners learn that id before
            // any client list arrives.
            allBattleParticipantsModel.LeftForeParticipantId = battleGameStateData.UserId;
            OnLeftParticipantIdChange?.Invoke(allBattleParticipantsModel.LeftForeParticipantId);

            MyAssert.IsNotNull(battleCommandsSender, "BattlefieldController, HandleHandshakeSuccess, battleCommandsSender");
            // The two replies are independent. Each handler checks the other's readiness flag
            // where it needs to, so the order of arrival does not matter.
            battleCommandsSender.SendClientListRequest();
            battleCommandsSender.SendGetField();
        }

        /// <summary>
        /// On a failed Init reply, waits one second outside the queue and sends Init again; a
        /// successful reply does nothing more. The retry runs through StartCoroutine, so
        /// StopAllCoroutines in ActuallyShutdown cancels a pending one.
        /// </summary>
        private void HandleInitCommand(CommandInit command) {
            queue.Enqueue(PerformInitCommand());

            IEnumerator PerformInitCommand() {
                this.Trace("#### Initiating.");

                MyAssert.IsNotNull(command, "BattlefieldController, HandleInitCommand, command");
                MyAssert.IsNotNull(battleCommandsSender, "BattlefieldController, HandleInitCommand, battleCommandsSender");

                if (command.CommandStatus != CommandStatuses.Success) {
                    StartCoroutine(WaitTheSecondAndInitRepeat());
                }

                yield return dontYield;
            }

            IEnumerator WaitTheSecondAndInitRepeat() {
                yield return new WaitForSeconds(1.0f);
                battleCommandsSender.SendInit();
            }
        }

        /// <summary>
        /// Instantiates the prefab for the current size and race, hands the shared models to its
        /// BattlefieldView and AllBattleParticipantsView, and announces the new field. On small
        /// fields the prefab is picked by race, and any race other than Human or Dwarf leaves
        /// battlefieldPrefab null for the assert below. The refresh button is wired straight to
        /// StartOrRestart, and character info clicks go to each ICharacterInfoLauncher.
        /// </summary>
        private void MakeField() {
            DebugTimeTracker.Log("Choosing battlefield start.");

            GameObject battlefieldPrefab = null;

            if (battlefieldModel.Size == BattlefieldSizes.Small) {
                MyAssert.IsNotNull(battleGameStateData, "BattlefieldController, PerformInitialize, battleGameStateData");

                switch (battleGameStateData.Race) {
                    case Races.Human:
                        MyAssert.IsNotNull(smallHumanBattlefieldPrefab, "BattlefieldController, PerformInitialize, smallHumanBattlefieldPrefab");
                        battlefieldPrefab = smallHumanBattlefieldPrefab;
                        break;
                    case Races.Dwarf:
                        MyAssert.IsNotNull(smallDwarfBattlefieldPrefab, "BattlefieldController, PerformInitialize, smallDwarfBattlefieldPrefab");
                        battlefieldPrefab = smallDwarfBattlefieldPrefab;
                        break;
                }
            } else {
                MyAssert.IsNotNull(largeBattlefieldPrefab, "BattlefieldController, PerformInitialize, largeBattlefieldPrefab");
                battlefieldPrefab = largeBattlefieldPrefab;
            }

            DebugTimeTracker.Log("Choosing battlefield end.");

            DebugTimeTracker.Log("Battlefield instantiation start.");
            MyAssert.IsNotNull(battlefieldPrefab, "BattlefieldController, PerformInitialize, battlefieldPrefab");
            currentBattlefield = Instantiate(battlefieldPrefab);
            DebugTimeTracker.Log("Battlefield instantiation end.");

            MyAssert.IsNotNull(currentBattlefield, "BattlefieldController, PerformInitialize, currentBattlefield");
            battlefieldView = currentBattlefield.GetComponent<BattlefieldView>();
            MyAssert.IsNotNull(battlefieldView, "BattlefieldController, PerformInitialize, battlefieldView");
            MyAssert.IsNotNull(tweener, "BattlefieldController, PerformInitialize, tweener");
            // The view gets its tweener and model before OnNewBattlefield fires, so subscribers
            // receive an already configured object.
            battlefieldView.Tweener = tweener;
            battlefieldView.OnRefreshButtonClick += StartOrRestart;
            battlefieldView.SetModel(battlefieldModel);

            DebugTimeTracker.Log("BattlefieldView model set.");

            OnNewBattlefield?.Invoke(battlefieldView.gameObject);

            DebugTimeTracker.Log("OnNewBattlefield event invoked.");

            var participantsView = currentBattlefield.GetComponent<AllBattleParticipantsView>();
            MyAssert.IsNotNull(participantsView, "BattlefieldController, PerformInitialize, participantsView");

            MyAssert.IsNotNull(Convergence, "BattlefieldController, PerformInitialize, Convergence");
            participantsView.Convergence = Convergence;

            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformInitialize, allBattleParticipantsModel");
            participantsView.SetModel(allBattleParticipantsModel);

            DebugTimeTracker.Log("ParticipantView model set.");

            participantsView.OnCharacterInfoButtonClick += userId =>
                                                               Convergence.AskAll<ICharacterInfoLauncher>()
                                                                          .ForEach(responder => responder.LaunchCharacterInfo(userId));

            // The battle events (log, floats) learn of the field and its models here.
            Convergence.AskAll<INewBattlefieldResponder>().ForEach(responder => responder.RespondToNewBattlefield(currentBattlefield, battlefieldModel, allBattleParticipantsModel));
        }

        /// <summary>
        /// Queues the handling of a field reply. A failed reply, or one with zero width or height,
        /// schedules a new GetField after one second; the zero case also sends a silent bug report
        /// and leaves haveFieldInfo unchanged. The first good reply runs PerformInitialize and
        /// requests status. A later one, such as after a battle id change, runs PerformNewAfterDrop
        /// and sends requests only while needToRequestInitials is still set.
        /// </summary>
        private void HandleGetFieldCommand(CommandGetField command) {
            MyAssert.IsNotNull(queue, "BattlefieldController, HandleGetFieldCommand, queue");
            queue.Enqueue(PerformGetFieldCommand());

            IEnumerator PerformGetFieldCommand() {
                MyAssert.IsNotNull(command, "BattlefieldController, PerformGetFieldCommand, command");
                MyAssert.IsNotNull(battleCommandsSender, "BattlefieldController, PerformGetFieldCommand, battleCommandsSender");

                if (command.CommandStatus == CommandStatuses.Success) {
                    MyAssert.IsNotNull(command.FieldData, "BattlefieldController, PerformGetFieldCommand, FieldData");

                    // Example: a 0×8 field is reported and requested again instead of being built,
                    // and nothing in the model changes.
                    if (command.FieldData.FieldWidth == 0 || command.FieldData.FieldHeight == 0) {
                        var bugReporter = Convergence.Ask<IBugReporterProxy>();
                        MyAssert.IsNotNull(bugReporter, "BattlefieldController, PerformGetFieldCommand, bugReporter");

                        bugReporter.SendSilentBugReport(string.Format("{0} got zero size field. {1}, {2}", nameof(HandleGetFieldCommand), command.FieldData.FieldWidth, command.FieldData.FieldHeight), "");

                        StartCoroutine(WaitAndRepeatRequest());
                        yield break;
                    }

                    if (haveFieldInfo) {
                        // Both build paths run through StartCoroutine rather than the queue, so
                        // their appearance waits do not hold the queue. StopAllCoroutines on
                        // shutdown still cancels them.
                        StartCoroutine(PerformNewAfterDrop(command.FieldData));

                        if (needToRequestInitials) {
                            battleCommandsSender.SendClientListRequest();
                            battleCommandsSender.SendStatusRequest();
                            needToRequestInitials = false;
                        }
                    } else {
                        StartCoroutine(PerformInitialize(command.FieldData));

                        battleCommandsSender.SendStatusRequest();
                        needToRequestInitials = false;
                    }

                    // Set after either path, so the next good reply, for instance one requested
                    // after a battle id change, takes the PerformNewAfterDrop branch.
                    haveFieldInfo = true;
                } else {
                    StartCoroutine(WaitAndRepeatRequest());
                }

                yield return dontYield;
            }

            IEnumerator WaitAndRepeatRequest() {
                yield return new WaitForSeconds(1.0f);

                battleCommandsSender.SendGetField();
            }
        }

        /// <summary>
        /// First-time field build. It closes the waiting UI, applies the animation speed setting,
        /// waits 0.25 s, fills the model, and then blocks interaction for as long as the chips take
        /// to appear. Example of the final wait: for an 8×8 field it is InitialAppearance plus 64
        /// times DelayInAppearanceForEachChip plus Padding.
        /// </summary>
        private IEnumerator PerformInitialize(BattlefieldData fieldData) {
            var startTime = DateTime.Now;
            DebugTimeTracker.Log("Performing Initialize.");

            TryToCloseBattleWaitingUi();

            DebugTimeTracker.Log("BattleWaitingUI Closed.");

            MyAssert.IsNotNull(Convergence, "BattlefieldController, PerformInitialize, Convergence");
            var settings = Convergence.Ask<ISettings>();
            MyAssert.IsNotNull(settings, "BattlefieldController, PerformInitialize, settings");

            DebugTimeTracker.Log("Pre GetSetting.");
            // FasterBattleAnimations sets the global timing multiplier to 0.5, otherwise to 1.0.
            // The setting is reapplied on every first-time initialization.
            Timings.TimingsMultiplier = settings.GetSetting(BoolSettings.FasterBattleAnimations) ? 0.5f : 1.0f;
            DebugTimeTracker.Log("Post GetSetting.");

            yield return new WaitForSeconds(0.25f);

            DebugTimeTracker.Log("BattlefieldModel.Initialize start.");
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformInitialize, battlefieldModel");
            battlefieldModel.Initialize(fieldData);
            DebugTimeTracker.Log("BattlefieldModel.Initialize end.");

            battlefieldModel.IsInteractionBlocked = true;

            var now = DateTime.Now;
            var difference = now - startTime;

            // Seconds is the whole-seconds part of the elapsed TimeSpan, which includes the 0.25 s
            // wait above. A run measured at 12.3 s gives 12 and sends a silent report that carries
            // the seconds and milliseconds parts.
            if (difference.Seconds > 10) {
                var bugReporter = Convergence.Ask<IBugReporterProxy>();
                MyAssert.IsNotNull(bugReporter, "BattlefieldController, PerformInitialize, bugReporter");
                bugReporter.SendSilentBugReport(string.Format("Long battle initialization first step ({0}.{1} seconds).", difference.Seconds, difference.Milliseconds), "");
            }

            yield return new WaitForSeconds(
                Timings.InitialAppearance
              + Timings.DelayInAppearanceForEachChip * fieldData.FieldWidth * fieldData.FieldHeight
              + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// Forwards a successful spell list to OnSpellsListArrive and drops a failed one without
        /// notice.
        /// </summary>
        private IEnumerator DispatchSpellsList(CommandSpellsList command) {
            MyAssert.IsNotNull(command, "BattlefieldController, DispatchSpellsList, command");

            if (command.CommandStatus == CommandStatuses.Success) {
                OnSpellsListArrive?.Invoke(command);
            }

            yield break;
        }

        /// <summary>
        /// Stores one more than the server's count: a reply of 3 turns left sets TurnsLeft to 4.
        /// This write goes straight to the model, outside the queue.
        /// </summary>
        private void HandleTurnsLeftCommand(CommandTurnsLeft command) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, HandleTurnsLeftCommand, battlefieldModel");
            MyAssert.IsNotNull(command, "BattlefieldController, HandleTurnsLeftCommand, command");
            battlefieldModel.TurnsLeft = command.TurnsLeft + 1;
        }

        /// <summary>
        /// Only TurnsLeft notifications are used here, and their Value gets the same +1 as in
        /// HandleTurnsLeftCommand, so 0 becomes 1.
        /// </summary>
        private void HandleInstantNotificationFromServer(InstantNotificationData notificationData) {
            MyAssert.IsNotNull(notificationData, "BattlefieldController, HandleInstantNotificationFromServer, notificationData");
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, HandleInstantNotificationFromServer, battlefieldModel");

            if (notificationData.Type == InstantNotificationTypes.TurnsLeft) {
                battlefieldModel.TurnsLeft = notificationData.Value + 1;
            }
        }

        /// <summary>
        /// Rebuilds the chips for a field that has been shown before. It clears leftover chips
        /// quickly when the position map is not empty, initializes from the new data, and blocks
        /// interaction for the same appearance time as PerformInitialize. It runs both for a repeat
        /// field reply and after PerformWholeFieldDrop in a ReplaceWholeFieldData change.
        /// </summary>
        private IEnumerator PerformNewAfterDrop(BattlefieldData fieldData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformNewAfterDrop, battlefieldModel");
            MyAssert.IsNotNull(battlefieldModel.PositionToChipDictionary, "BattlefieldController, PerformNewAfterDrop, PositionToChipDictionary");

            if (battlefieldModel.PositionToChipDictionary.Count > 0) {
                battlefieldModel.PerformFastChipsClear();
            }

            battlefieldModel.Initialize(fieldData);

            battlefieldModel.IsInteractionBlocked = true;

            MyAssert.IsNotNull(fieldData, "BattlefieldController, PerformNewAfterDrop, fieldData");
            yield return new WaitForSeconds(
                Timings.InitialAppearance
              + Timings.DelayInAppearanceForEachChip * fieldData.FieldWidth * fieldData.FieldHeight
              + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// Queue wrapper, so a shutdown instruction waits its turn behind work that is already
        /// queued.
        /// </summary>
        private IEnumerator PerformShutdown() {
            ActuallyShutdown();

            yield break;
        }

        /// <summary>
        /// Tears the battle down in a fixed order. Coroutines stop first, so no retry or delayed
        /// request fires afterwards; then the queue, then the views and the field object, then the
        /// notifications, and last the models and flags. The view and field are null-checked, so
        /// this also runs when no field was ever built.
        /// </summary>
        private void ActuallyShutdown() {
            StopAllCoroutines();

            TryToCloseBattleWaitingUi();

            MyAssert.IsNotNull(queue, "BattlefieldController, PerformShutdown, queue");
            // Stopping and clearing the queue discards its pending coroutines, including any
            // queued game over or field change from this battle.
            queue.StopQueueProcessor();
            queue.Clear();

            if (battlefieldView != null) {
                battlefieldView.Shutdown();
            }

            if (currentBattlefield != null) {
                var battleParticipantsView = currentBattlefield.GetComponent<AllBattleParticipantsView>();
                MyAssert.IsNotNull(battleParticipantsView, "BattlefieldController, PerformShutdown, battleParticipantsView");
                battleParticipantsView.Shutdown();

                Destroy(currentBattlefield);
                currentBattlefield = null;
            }

            // OnBattlefieldDestroy and the shutdown battle event are raised after Destroy has been
            // requested for the field object and before the models are cleared.
            OnBattlefieldDestroy?.Invoke();
            Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(new BattleEventBattleShutdown());

            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformShutdown, battlefieldModel");
            battlefieldModel.Clear();
            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformShutdown, allBattleParticipantsModel");
            allBattleParticipantsModel.Clear();
            // Flags return to their pre-start values, so the next StartOrRestart waits for fresh
            // client list and field replies, and a new game over can be handled.
            trueCurrentBattleId = 0;
            IsRunning = false;
            isGameOverAlreadyBeingHandled = false;
            haveFieldInfo = false;
            haveClientListInfo = false;
        }

        public IAllBattleParticipantsModel GetAllBattleParticipantsModel() {
            return allBattleParticipantsModel;
        }

        /// <summary>
        /// Handles extended info for one participant. A failed reply is ignored. An incomplete one
        /// asks again for the same user after 0.5 s, outside the queue. A complete one is queued
        /// for processing, which is skipped before the client list has arrived or when the user is
        /// not a known participant.
        /// </summary>
        private void HandleClientInfoCommand(CommandClientInfo command) {
            MyAssert.IsNotNull(command, "BattlefieldController, HandleClientInfoCommand, command");
            MyAssert.IsNotNull(queue, "BattlefieldController, HandleClientInfoCommand, queue");

            if (command.CommandStatus != CommandStatuses.Success) {
                return;
            }

            if (!command.IsComplete) {
                StartCoroutine(PerformRepeatingClientInfoRequest());
            } else {
                queue.Enqueue(PerformClientInfoProcessing(command.ClientDataExtended));
            }

            IEnumerator PerformRepeatingClientInfoRequest() {
                yield return waitForClientInfoRequestRepeat;

                battleCommandsSender.SendClientInfoRequest(command.ClientDataExtended.UserId);
            }

            IEnumerator PerformClientInfoProcessing(ExtendedClientData clientData) {
                if (!haveClientListInfo) {
                    this.Trace("Ignoring CommandClientInfo because participants have not been received yet.");
                    yield break;
                }

                MyAssert.IsNotNull(clientData, "BattlefieldController, ProcessExtendedClientData, clientData");
                MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, ProcessExtendedClientData, allBattleParticipantsModel");
                // The model receives the data before the lookup below, so the lookup returns null
                // only for a user that the model does not hold.
                allBattleParticipantsModel.ProcessExtendedClientData(clientData);

                var participantModel = allBattleParticipantsModel.GetParticipantById(clientData.UserId);

                if (participantModel == null) {
                    yield break;
                }

                MyAssert.IsNotNull(textureProvider, "BattlefieldController, ProcessExtendedClientData, textureProvider");
                MyAssert.IsNotNull(paths, "BattlefieldController, ProcessExtendedClientData, paths");

                MyAssert.IsNotNull(command, "BattlefieldController, ProcessExtendedClientData, command");
                MyAssert.IsNotNull(command.ClientDataExtended, "BattlefieldController, ProcessExtendedClientData, ClientDataExtended");
                var avatarImageName = command.ClientDataExtended.AvatarName;

                MyAssert.IsNotNull(avatarImageName, "BattlefieldController, ProcessExtendedClientData, avatarImageName");
                // Avatar names are matched case-sensitively with ordinal IndexOf. Example:
                // hero.swf becomes hero.webm and is set as a video URL under the avatars
                // directory, while hero.png contains neither extension, so its texture is fetched
                // instead.
                var containsSwf = avatarImageName.IndexOf(".swf", StringComparison.Ordinal) != -1;

                if (containsSwf) {
                    avatarImageName = avatarImageName.Replace(".swf", ".webm");
                }

                var containsWebm = avatarImageName.IndexOf(".webm", StringComparison.Ordinal) != -1;

                if (containsWebm) {
                    participantModel.AvatarVideoUrl = paths.GetPathToBattleAvatarsDirectory() + avatarImageName;
                } else {
                    // Reached only when the name has no .webm after the .swf rewrite, so the
                    // original AvatarName used here equals avatarImageName. The texture is
                    // assigned to the participant in the callback.
                    textureProvider.GetRemoteTextureAsync(paths.GetPathToBattleAvatarsDirectory() + command.ClientDataExtended.AvatarName, texture2D => {
                                                                                                                                              MyAssert.IsNotNull(texture2D, "BattlefieldController, ProcessExtendedClientData, texture2D");
                                                                                                                                              participantModel.AvatarTexture = texture2D;
                                                                                                                                          }
                    );
                }

                // Raised right after the avatar request is started, before any asynchronous
                // texture has arrived.
                OnExtendedClientDataProcessed?.Invoke(command.ClientDataExtended);
            }
        }

        /// <summary>
        /// Queues participant setup from a client list reply. The list is used only when the reply
        /// is a success and contains this user's id; otherwise haveClientListInfo stays false and
        /// gated work keeps being ignored. When it is used, the model is filled from the whole
        /// list, and for each entry extended info is requested and OnClientAdded is raised. On a
        /// large field the turns-left count for the left fore participant is also requested.
        /// </summary>
        private void HandleClientListCommand(CommandClientList command) {
            MyAssert.IsNotNull(command, "BattlefieldController, HandleClientListCommand, command");
            MyAssert.IsNotNull(queue, "BattlefieldController, HandleClientListCommand, queue");
            queue.Enqueue(PerformClientListCommandHandling());

            IEnumerator PerformClientListCommandHandling() {
                MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformClientListCommandHandling, allBattleParticipantsModel");

                MyAssert.IsNotNull(command, "BattlefieldController, PerformClientListCommandHandling, command");

                if (command.CommandStatus != CommandStatuses.Success) {
                    yield break;
                }

                MyAssert.IsNotNull(command.ClientDatas, "BattlefieldController, PerformClientListCommandHandling, ClientDatas");
                MyAssert.IsNotNull(battleGameStateData, "BattlefieldController, PerformClientListCommandHandling, battleGameStateData");
                // The null-conditional skips null entries while the list is searched for the local
                // user.
                var playerInfo = command.ClientDatas.Find(clientData => clientData?.UserId == battleGameStateData.UserId);

                if (playerInfo == null) {
                    yield break;
                }

                this.Trace("#### Initializing participants:", string.Join(", ", command.ClientDatas.Select(data => $"{data.FailsafeNickname}:{data.UserId}:{data.TeamId}").ToList()));

                // Set before the model is filled. The work gated on this flag runs later, in the
                // queue or on later replies.
                haveClientListInfo = true;

                allBattleParticipantsModel.InitializeParticipants(command.ClientDatas);

                MyAssert.IsNotNull(battleCommandsSender, "BattlefieldController, PerformClientListCommandHandling, battleCommandsSender");

                foreach (var data in command.ClientDatas) {
                    MyAssert.IsNotNull(data, "BattlefieldController, PerformClientListCommandHandling, data");
                    battleCommandsSender.SendClientInfoRequest(data.UserId);

                    OnClientAdded?.Invoke(data.UserId);
                }

                MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformClientListCommandHandling, battlefieldModel");

                if (battlefieldModel.Size == BattlefieldSizes.Large) {
                    battleCommandsSender.SendTurnsLeftRequest(allBattleParticipantsModel.LeftForeParticipantId);
                }
            }
        }

        /// <summary>
        /// Queues a status reply, which is ignored until the client list has arrived. Otherwise it
        /// records the battle id, restarts the turn timer, and applies the status in a separate
        /// coroutine that raises OnStatusCommandProcessed only after PerformStatusChange has
        /// finished.
        /// </summary>
        private void HandleStatusCommand(CommandStatus command) {
            queue.Enqueue(PerformStatusCommandHandling());

            IEnumerator PerformStatusCommandHandling() {
                MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, HandleStatusCommand, allBattleParticipantsModel");
                MyAssert.IsNotNull(command, "BattlefieldController, HandleStatusCommand, command");

                if (!haveClientListInfo) {
                    this.Trace("Ignoring CommandStatus because participants have not been received yet.");
                    yield break;
                }

                MyAssert.IsNotNull(command, "BattlefieldController, HandleStatusCommand, command");
                MyAssert.IsNotNull(command.StatusData, "BattlefieldController, HandleStatusCommand, StatusData");
                trueCurrentBattleId = command.StatusData.BattleId;

                MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, HandleStatusCommand, battlefieldModel");
                battlefieldModel.TimerRemainingSeconds = command.StatusData.TimerRemainingSeconds;
                TweenTurnTimer();

                StartCoroutine(PerformStatusChangeAndNotify());

                yield return dontYield;
            }

            IEnumerator PerformStatusChangeAndNotify() {
                // yield return StartCoroutine waits for PerformStatusChange to complete, which
                // keeps the order: apply the status, then notify.
                yield return StartCoroutine(PerformStatusChange(command.StatusData));

                StartCoroutine(NotifyStatusCommandProcessed());
            }

            IEnumerator NotifyStatusCommandProcessed() {
                OnStatusCommandProcessed?.Invoke();

                yield break;
            }
        }

        /// <summary>
        /// Restarts the turn-timer tween toward 0 from the model's current TimerRemainingSeconds,
        /// reading and writing the model through the getter and setter lambdas. The previous tween
        /// is killed first, so two tweens never write the value at the same time. On completion the
        /// tween kills itself and clears the field, leaving the next ?.Kill nothing to act on.
        /// </summary>
        private void TweenTurnTimer() {
            timerTween?.Kill();

            MyAssert.IsNotNull(tweener, "BattlefieldController, TweenTurnTimer, tweener");
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, TweenTurnTimer, battlefieldModel");
            timerTween = tweener.TweenAnythingTo(
                () => battlefieldModel.TimerRemainingSeconds,
                value => battlefieldModel.TimerRemainingSeconds = value,
                0,
                battlefieldModel.TimerRemainingSeconds);

            MyAssert.IsNotNull(timerTween, "BattlefieldController, TweenTurnTimer, timerTween");
            timerTween.OnComplete(() => {
                                      timerTween.Kill();
                                      timerTween = null;
                                  }
            );
        }

        /// <summary>
        /// Closes the waiting UI if one is open and forgets it; a second call does nothing.
        /// </summary>
        private void TryToCloseBattleWaitingUi() {
            if (battleWaitingUi != null) {
                MyAssert.IsNotNull(uiManager, "BattlefieldController, TryToCloseBattleWaitingUi, uiManager");
                uiManager.CloseUiInstance(battleWaitingUi);
                battleWaitingUi = null;
            }
        }

        /// <summary>
        /// Applies one server event as it arrives. The game-ending cases in the first switch run
        /// even before the client list has arrived. After the gate, client list changes, deaths of
        /// other participants and field changes are queued, and Status and Prompts are applied only
        /// once the field has also arrived. Each field change becomes its own queued coroutine, so
        /// chip animations play one after another in server order.
        /// </summary>
        private void HandleEventCommand(CommandEvent command) {
            PerformEventHandling();

            void PerformEventHandling() {
                MyAssert.IsNotNull(queue, "BattlefieldController, HandleEventCommand, queue");
                MyAssert.IsNotNull(command, "BattlefieldController, HandleEventCommand, command");

                switch (command.EventId) {
                    case EventIds.ClientDisqualified:
                        var disqualificationData = (ClientDisqualificationData)command.Data;
                        MyAssert.IsNotNull(disqualificationData, "BattlefieldController, HandleEventCommand, disqualificationData");

                        MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, HandleEventCommand, allBattleParticipantsModel");

                        // A UserId of 0 or the local user ends the battle: a message is shown and
                        // a game over is queued, at most once per battle. The disqualification of
                        // anyone else is queued as that participant's removal.
                        if (disqualificationData.UserId == 0 || disqualificationData.UserId == allBattleParticipantsModel.LeftForeParticipantId) {
                            MyAssert.IsNotNull(Convergence, "BattlefieldController, HandleEventCommand, Convergence");

                            if (!isGameOverAlreadyBeingHandled) {
                                isGameOverAlreadyBeingHandled = true;

                                TryToCloseBattleWaitingUi();

                                var localizations = Convergence.Ask<IRawLocalizationDataProvider>();
                                var messageDisplay = Convergence.Ask<IMessageDisplay>();
                                MyAssert.IsNotNull(localizations, "BattlefieldController, HandleEventCommand, localizations");
                                MyAssert.IsNotNull(messageDisplay, "BattlefieldController, HandleEventCommand, messageDisplay");

                                messageDisplay.ShowMessage(localizations.GetLocalizedString("fight.disqual"));

                                queue.Enqueue(PerformGameOver(BattleOverReasons.LeftForeDisqualification));
                            }
                        } else {
                            queue.Enqueue(PerformClientDisqualification(disqualificationData.UserId));
                        }

                        break;

                    // A disband always ends the battle with its own message, no matter which user
                    // it concerns, and is also guarded by isGameOverAlreadyBeingHandled.
                    case EventIds.GameDisbanded:
                        MyAssert.IsNotNull(Convergence, "BattlefieldController, HandleEventCommand, Convergence 2");

                        if (!isGameOverAlreadyBeingHandled) {
                            isGameOverAlreadyBeingHandled = true;

                            TryToCloseBattleWaitingUi();

                            var localizations = Convergence.Ask<IRawLocalizationDataProvider>();
                            var messageDisplay = Convergence.Ask<IMessageDisplay>();
                            MyAssert.IsNotNull(localizations, "BattlefieldController, HandleEventCommand, localizations 2");
                            MyAssert.IsNotNull(messageDisplay, "BattlefieldController, HandleEventCommand, messageDisplay 2");

                            messageDisplay.ShowMessage(localizations.GetLocalizedString("fight.disbanned"));

                            queue.Enqueue(PerformGameOver(BattleOverReasons.GameDisbanded));
                        }

                        break;

                    // Only the 0 or local-user case is handled here. Deaths of other participants
                    // are queued further down, after the client list gate.
                    case EventIds.ClientDead:
                        var deadEventData = (ClientDeadEventData)command.Data;

                        MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, HandleEventCommand, allBattleParticipantsModel 3");

                        if (deadEventData.UserId == 0 || deadEventData.UserId == allBattleParticipantsModel.LeftForeParticipantId) {
                            MyAssert.IsNotNull(Convergence, "BattlefieldController, HandleEventCommand, Convergence 3");

                            if (!isGameOverAlreadyBeingHandled) {
                                isGameOverAlreadyBeingHandled = true;

                                TryToCloseBattleWaitingUi();

                                var localizations = Convergence.Ask<IRawLocalizationDataProvider>();
                                var messageDisplay = Convergence.Ask<IMessageDisplay>();
                                MyAssert.IsNotNull(localizations, "BattlefieldController, HandleEventCommand, localizations 3");
                                MyAssert.IsNotNull(messageDisplay, "BattlefieldController, HandleEventCommand, messageDisplay 3");

                                messageDisplay.ShowMessage(localizations.GetLocalizedString("fight.defeat"));

                                queue.Enqueue(PerformGameOver(BattleOverReasons.LeftForeParticipantIsDead));
                            }
                        }

                        break;

                    // These three event ids all end the battle with BattlefieldDestroy and show no
                    // message.
                    case EventIds.Disconnect:
                    case EventIds.PlayerWentOffline:
                    case EventIds.PlayerWentOnline:
                        if (!isGameOverAlreadyBeingHandled) {
                            TryToCloseBattleWaitingUi();
                            queue.Enqueue(PerformGameOver(BattleOverReasons.BattlefieldDestroy));
                            isGameOverAlreadyBeingHandled = true;
                        }

                        break;

                    case EventIds.ExtendedClientInfo:
                        break;

                    case EventIds.SoulHarvest:
                        break;
                }

                MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, HandleEventCommand, allBattleParticipantsModel");

                // Past this point nothing is applied before a client list containing the user has
                // arrived; the game-over handling above has already run regardless.
                if (!haveClientListInfo) {
                    this.Trace("Ignoring Event:", command.EventId, " because participants have not been received yet.");
                    return;
                }

                // The add or change is queued, and for either type a fresh client info request is
                // sent at once.
                if (command.EventId == EventIds.ClientList) {
                    var clientListEventData = (ClientListEventData)command.Data;
                    MyAssert.IsNotNull(clientListEventData, "BattlefieldController, HandleEventCommand, clientListEventData");

                    queue.Enqueue(PerformClientDataProcessing(clientListEventData.MainClientData));

                    MyAssert.IsNotNull(clientListEventData.MainClientData, "BattlefieldController, HandleEventCommand, MainClientData");
                    var type = clientListEventData.MainClientData.ClientDataType;

                    switch (type) {
                        case ClientListEventTypes.AddNewClient:
                        case ClientListEventTypes.ClientChange: battleCommandsSender.SendClientInfoRequest(clientListEventData.MainClientData.UserId); break;
                    }
                } else if (command.EventId == EventIds.ClientDead) {
                    var deadEventData = (ClientDeadEventData)command.Data;
                    MyAssert.IsNotNull(deadEventData, "BattlefieldController, HandleEventCommand, clientDeadEventData");

                    if (deadEventData.UserId != 0 && deadEventData.UserId != allBattleParticipantsModel.LeftForeParticipantId) {
                        queue.Enqueue(PerformClientDead(deadEventData.UserId));
                    }
                } else if (command.EventId == EventIds.FieldChanged) {
                    // Prompts are stopped as soon as a field change event arrives, before any
                    // change in it is queued.
                    battlefieldModel.StopPrompts();

                    var eventData = (FieldChangedEventData)command.Data;

                    // A FieldChanged event without data restarts the whole battle instead of being
                    // applied.
                    if (eventData == null) {
                        StartOrRestart();
                        return;
                    }

                    // Preprocess is run over the whole change list before the list is walked
                    // below.
                    BattleNotificationsPreprocessor.Preprocess(eventData.Changes);

                    MyAssert.IsNotNull(eventData.Changes, "BattlefieldController, HandleEventCommand, Changes");
                    MyAssert.IsNotNull(queue, "BattlefieldController, HandleEventCommand, queue");

                    foreach (var fieldChange in eventData.Changes) {
                        this.Trace("# Field Change:", fieldChange);

                        switch (fieldChange) {
                            case CollectHorizontalData data: AppendFieldChange(PerformHorizontalCollection(data)); break;
                            case CollectVerticalData data: AppendFieldChange(PerformVerticalCollection(data)); break;
                            case SwapChipsData data: AppendFieldChange(PerformSwap(data)); break;
                            case FailSwapChipsData data: AppendFieldChange(PerformSwapFail(data)); break;
                            case ExplosionData data: AppendFieldChange(PerformExplosion(data)); break;
                            case CollectCustomChipsData data: AppendFieldChange(PerformCustomChipsCollection(data)); break;
                            case ChangeChipsData data: AppendFieldChange(PerformChipsChange(data)); break;
                            // A fall with a zero direction vector queues nothing.
                            case FallChipsInDirectionData data: if (data.Direction.magnitude > 0.0f) { AppendFieldChange(PerformChipsFall(data)); } break;
                            case ChipsLevelUpByTypeData data: AppendFieldChange(PerformChipsLevelUpByType(data)); break;
                            case GlobalChipsReplaceData data: AppendFieldChange(PerformGlobalChipsReplace(data)); break;
                            case GlobalChipsLevelChangeData data: AppendFieldChange(PerformGlobalChipsLevelChange(data)); break;

                            case ReplaceWholeFieldData data:
                                MyAssert.IsNotNull(data.BattlefieldData, "BattlefieldController, ReplaceWholeFieldData, BattlefieldData");

                                // An empty replacement field restarts the whole battle, and the
                                // return skips the remaining changes and the action-done event.
                                // Otherwise the current chips are dropped and the new field is
                                // built, as two queued steps in that order.
                                if (data.BattlefieldData.FieldWidth == 0 || data.BattlefieldData.FieldHeight == 0) {
                                    var bugReporter = Convergence.Ask<IBugReporterProxy>();
                                    MyAssert.IsNotNull(bugReporter, "BattlefieldController, ReplaceWholeFieldData, bugReporter");

                                    bugReporter.SendSilentBugReport(string.Format("{0} got zero size field. {1}, {2}", nameof(ReplaceWholeFieldData), data.BattlefieldData.FieldWidth, data.BattlefieldData.FieldHeight), "");

                                    StartOrRestart();
                                    return;
                                }

                                AppendFieldChange(PerformWholeFieldDrop());
                                AppendFieldChange(PerformNewAfterDrop(data.BattlefieldData));
                                break;
                            // State details, state storage and buff notices use queue.Enqueue
                            // directly, so they are queued even before the field has arrived; the
                            // other changes go through AppendFieldChange.
                            case ChangeStateDetailsData data: queue.Enqueue(PerformDetailedStateChange(data)); break;
                            case StateStorageChangeData data: queue.Enqueue(PerformStateStorageChange(data)); break;

                            case InstantNotificationData data: AppendFieldChange(PerformInstantNotification(data)); break;
                            case BuffAddedData data: queue.Enqueue(PerformBuffAddedNotification(data)); break;
                            case BuffEndedData data: queue.Enqueue(PerformBuffEndedNotification(data)); break;
                            case SpellCastData data: AppendFieldChange(PerformSpellCast(data)); break;

                            case PlayAnimationData data: AppendFieldChange(PerformPlayAbilityAnimationInstruction(data)); break;
                            case BlockSpellData data: AppendFieldChange(PerformBlockSpell(data)); break;
                        }

                        // Drops the change when no field has been received yet. The Perform
                        // methods are iterators, so creating one runs none of its code, and a
                        // dropped change leaves the model untouched.
                        void AppendFieldChange(IEnumerator fieldChangeCoroutine) {
                            if (haveFieldInfo) {
                                queue.Enqueue(fieldChangeCoroutine);
                            } else {
                                this.Trace("Ignoring Field Change:", fieldChange, " because field has not been received yet.");
                            }
                        }
                    }

                    // One server action ends here: its battle events are complete.
                    queue.Enqueue(DispatchBattleEvent(new BattleEventActionDone()));
                }

                MyAssert.IsNotNull(battleCommandsSender, "BattlefieldController, HandleEventCommand, battleCommandsSender");
                MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, HandleEventCommand, battlefieldModel");

                switch (command.EventId) {
                    case EventIds.Status:
                        if (!haveFieldInfo) {
                            this.Trace("Ignoring Event:", command.EventId, " because field has not been received yet.");
                            break;
                        }

                        var statusEventData = (StatusEventData)command.Data;
                        MyAssert.IsNotNull(statusEventData, "BattlefieldController, HandleEventCommand, statusEventData");
                        var statusData = statusEventData.StatusData;
                        MyAssert.IsNotNull(statusData, "BattlefieldController, HandleEventCommand, statusData");

                        // The timer value is written and its tween restarted right away, outside
                        // the queue. PerformStatusChange restarts the tween again when the queue
                        // reaches it.
                        battlefieldModel.TimerRemainingSeconds = statusData.TimerRemainingSeconds;
                        TweenTurnTimer();

                        queue.Enqueue(PerformStatusChange(statusData));

                        // BattleId 0 clears the field. A nonzero id that differs from the tracked
                        // one asks for the new field, whose reply rebuilds it through
                        // PerformNewAfterDrop. Example: tracked 12 and status 13 sends GetField;
                        // 13 again sends nothing; 0 queues a drop and the next 13 asks again.
                        if (statusData.BattleId == 0) {
                            queue.Enqueue(PerformWholeFieldDrop());
                        } else if (trueCurrentBattleId != statusData.BattleId) {
                            battleCommandsSender.SendGetField();
                        }


                        trueCurrentBattleId = statusData.BattleId;

                        break;

                    case EventIds.Prompts:
                        if (!haveFieldInfo) {
                            this.Trace("Ignoring Event:", command.EventId, " because field has not been received yet.");
                            break;
                        }

                        var promptsEventData = (PromptsEventData)command.Data;
                        MyAssert.IsNotNull(promptsEventData, "BattlefieldController, HandleEventCommand, promptsData");
                        queue.Enqueue(PerformShowPrompts(promptsEventData.CellsList));

                        break;
                }
            }
        }

        /// <summary>
        /// Applies a queued client list event. Adding a client also raises OnClientAdded, a change
        /// only updates the model, and other types are ignored.
        /// </summary>
        private IEnumerator PerformClientDataProcessing(MainClientData clientData) {
            MyAssert.IsNotNull(clientData, "BattlefieldController, PerformClientDataProcessing, clientData");

            switch (clientData.ClientDataType) {
                case ClientListEventTypes.AddNewClient:
                    this.Trace("#### Adding new client:", clientData.UserId);
                    MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformClientDataProcessing, allBattleParticipantsModel, 1.");
                    allBattleParticipantsModel.AddClient(clientData);
                    OnClientAdded?.Invoke(clientData.UserId);
                    break;

                case ClientListEventTypes.ClientChange:
                    MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformClientDataProcessing, allBattleParticipantsModel, 2.");
                    allBattleParticipantsModel.ChangeClient(clientData);
                    break;
            }

            yield break;
        }

        /// <summary>
        /// Each chip-change coroutine follows the same pattern: apply the change to the model at
        /// once, then block interaction and hold the queue for the animation time plus Padding,
        /// here ChipCollect.
        /// </summary>
        private IEnumerator PerformExplosion(ExplosionData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformExplosion, battlefieldModel");
            battlefieldModel.PerformExplosion(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipCollect + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
        }

        private IEnumerator PerformCustomChipsCollection(CollectCustomChipsData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformCustomChipsCollection, battlefieldModel");
            battlefieldModel.PerformCustomChipsCollection(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipCollect + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// Level-ups are applied without a wait or an interaction block.
        /// </summary>
        private IEnumerator PerformChipsLevelUpByType(ChipsLevelUpByTypeData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformChipsLevelUpByType, battlefieldModel");
            battlefieldModel.PerformChipsLevelupByType(changeData);

            yield return dontYield;
        }

        /// <summary>
        /// Falls use the ChipFall timing in the same block-and-wait pattern.
        /// </summary>
        private IEnumerator PerformChipsFall(FallChipsInDirectionData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformChipsFall, battlefieldModel");
            battlefieldModel.PerformChipsFall(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipFall + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
        }

        private IEnumerator PerformChipsChange(ChangeChipsData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformChipsChange, battlefieldModel");
            battlefieldModel.PerformChipsChange(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipChange + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// When a fake swap is in effect, PerformSwap is replayed on the recorded fake pair. If the
        /// server's failed pair is different, that pair's fail animation also plays, and then the
        /// fake swap is cleared. Without a fake swap only the fail animation plays. The wait is
        /// twice ChipSwap plus Padding.
        /// </summary>
        private IEnumerator PerformSwapFail(FailSwapChipsData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformSwapFail, battlefieldModel");
            MyAssert.IsNotNull(changeData, "BattlefieldController, PerformSwapFail, changeData");

            if (battlefieldModel.IsFakeSwapInEffect) {
                battlefieldModel.PerformSwap(battlefieldModel.FakeSwapFrom, battlefieldModel.FakeSwapTo);

                if (battlefieldModel.FakeSwapFrom != changeData.FromCell || battlefieldModel.FakeSwapTo != changeData.ToCell) {
                    battlefieldModel.PerformSwapFail(changeData);
                }

                battlefieldModel.IsFakeSwapInEffect = false;
            } else {
                battlefieldModel.PerformSwapFail(changeData);
            }

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipSwap * 2.0f + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// A fake swap that matches the server's pair needs no model change and is simply cleared.
        /// A mismatched one is replayed on its own pair and then the server's swap is performed.
        /// Example: fake (1,1)→(1,2) with server (3,3)→(3,4) gives two PerformSwap calls; matching
        /// cells give none.
        /// </summary>
        private IEnumerator PerformSwap(SwapChipsData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformSwap, battlefieldModel");
            MyAssert.IsNotNull(changeData, "BattlefieldController, PerformSwap, changeData");

            if (battlefieldModel.IsFakeSwapInEffect) {
                if (battlefieldModel.FakeSwapFrom != changeData.FromCell || battlefieldModel.FakeSwapTo != changeData.ToCell) {
                    battlefieldModel.PerformSwap(battlefieldModel.FakeSwapFrom, battlefieldModel.FakeSwapTo);
                    battlefieldModel.PerformSwap(changeData.FromCell, changeData.ToCell);
                }

                battlefieldModel.IsFakeSwapInEffect = false;
            } else {
                battlefieldModel.PerformSwap(changeData.FromCell, changeData.ToCell);
            }

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipSwap + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// Vertical and horizontal collections use the same ChipCollect timing as explosions and
        /// custom collections.
        /// </summary>
        private IEnumerator PerformVerticalCollection(CollectVerticalData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformVerticalCollection, battlefieldModel");
            battlefieldModel.PerformVerticalCollection(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipCollect + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        private IEnumerator PerformHorizontalCollection(CollectHorizontalData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformHorizontalCollection, battlefieldModel");
            battlefieldModel.PerformHorizontalCollection(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipCollect + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        private IEnumerator PerformDetailedStateChange(ChangeStateDetailsData stateChangeDetailsData) {
            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformDetailedStateChange, allBattleParticipantsModel");
            allBattleParticipantsModel.PerformDetailedStateChange(stateChangeDetailsData);

            yield break;
        }

        /// <summary>
        /// State storage changes are only forwarded; this controller keeps none of their data.
        /// </summary>
        private IEnumerator PerformStateStorageChange(StateStorageChangeData stateStorageChangeData) {
            OnStateStorageChangeArrive?.Invoke(stateStorageChangeData);

            yield break;
        }

        /// <summary>
        /// The event and the battle events dispatcher are notified before RemoveClient, so both run
        /// while the participant is still in the model; OnClientRemoved follows the removal.
        /// </summary>
        private IEnumerator PerformClientDisqualification(int userId) {
            OnClientDisqualified?.Invoke(userId);
            Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(new BattleEventBeforeClientDisqualification { UserId = userId });
            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformClientDisqualification, allBattleParticipantsModel");
            allBattleParticipantsModel.RemoveClient(userId);
            OnClientRemoved?.Invoke(userId);

            yield break;
        }

        /// <summary>
        /// IsMyOpponent compares the user with the current right fore id. Health is zeroed with
        /// ZatychkaZeroParticipantHealthPoints before the participant is removed.
        /// </summary>
        private IEnumerator PerformClientDead(int userId) {
            OnClientDead?.Invoke(userId);
            Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(new BattleEventClientDead { UserId = userId, IsMyOpponent = userId == allBattleParticipantsModel.RightForeParticipantId });
            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, PerformClientDead, allBattleParticipantsModel");
            allBattleParticipantsModel.ZatychkaZeroParticipantHealthPoints(userId);
            allBattleParticipantsModel.RemoveClient(userId);
            OnClientRemoved?.Invoke(userId);

            yield break;
        }

        /// <summary>
        /// The field-dependent effects are skipped when no field object exists, but the GameOver
        /// plus Padding wait always holds the queue.
        /// </summary>
        private IEnumerator PerformGameOver(BattleOverReasons reason) {
            if (currentBattlefield != null) {
                if (battlefieldModel != null) {
                    battlefieldModel.PerformGameOver();
                }

                targeter?.SetRegularCursorTo(MouseCursors.Regular);

                OnBattleOver?.Invoke(reason);
            }

            yield return new WaitForSeconds(Timings.GameOver + Timings.Padding);
        }

        /// <summary>
        /// Forwards the notification to OnInstantNotificationFromServer and then to each
        /// IBattleNotificationFromServerResponder.
        /// </summary>
        private IEnumerator PerformInstantNotification(InstantNotificationData notificationData) {
            OnInstantNotificationFromServer?.Invoke(notificationData);
            Convergence.AskAll<IBattleNotificationFromServerResponder>().ForEach(responder => responder.RespondToBattleNotificationFromServer(notificationData));

            yield break;
        }

        /// <summary>
        /// Global level changes and global replaces both use the ChipChange timing, like
        /// PerformChipsChange.
        /// </summary>
        private IEnumerator PerformGlobalChipsLevelChange(GlobalChipsLevelChangeData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformGlobalChipsLevelChange, battlefieldModel");
            battlefieldModel.PerformGlobalChipsLevelChange(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipChange + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        private IEnumerator PerformGlobalChipsReplace(GlobalChipsReplaceData changeData) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformGlobalChipsReplace, battlefieldModel");
            battlefieldModel.PerformGlobalChipsReplace(changeData);

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipChange + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// Uses the FullDrop timing. It is queued both for a Status with BattleId 0 and ahead of
        /// PerformNewAfterDrop for a whole-field replacement.
        /// </summary>
        private IEnumerator PerformWholeFieldDrop() {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformWholeFieldDrop, battlefieldModel");
            battlefieldModel.PerformWholeFieldDrop();

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.FullDrop + Timings.Padding);

            battlefieldModel.IsInteractionBlocked = false;
        }

        /// <summary>
        /// While a fake swap is in effect, prompt cells at either fake-swap position are exchanged
        /// for the other. Example: fake (2,3)→(2,4) with prompts [(2,3),(5,5)] gives [(2,4),(5,5)].
        /// The array copy is only read, the writes go to the same indices in the list, and
        /// PerformPrompt then receives the list.
        /// </summary>
        private IEnumerator PerformShowPrompts(List<Vector3Int> cellsList) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, PerformShowPrompts, battlefieldModel");

            if (battlefieldModel.IsFakeSwapInEffect) {
                MyAssert.IsNotNull(cellsList, "BattlefieldController, PerformShowPrompts, cellsList");

                var cells = cellsList.ToArray();

                for (int i = 0, l = cells.Length; i < l; i++) {
                    var cell = cells[i];

                    if (cell == battlefieldModel.FakeSwapFrom) {
                        cellsList[i] = battlefieldModel.FakeSwapTo;
                    } else if (cell == battlefieldModel.FakeSwapTo) {
                        cellsList[i] = battlefieldModel.FakeSwapFrom;
                    }
                }
            }

            battlefieldModel.PerformPrompt(cellsList);

            yield break;
        }

        /// <summary>
        /// Checks the client list flag again at the moment the coroutine actually runs, then
        /// applies the status and restarts the timer from the model's current value.
        /// </summary>
        private IEnumerator PerformStatusChange(StatusData statusData) {
            if (!haveClientListInfo) {
                this.Trace("Ignoring Status Change because participants have not been received yet.");
                yield break;
            }

            ProcessStatusData(statusData);

            TweenTurnTimer();

            yield break;
        }

        /// <summary>
        /// Spell casts reach the OnSpellCast subscribers and then the battle events dispatcher,
        /// with no wait.
        /// </summary>
        private IEnumerator PerformSpellCast(SpellCastData spellCastData) {
            OnSpellCast?.Invoke(spellCastData);
            Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(new BattleEventSpellCast { SpellCastData = spellCastData });

            yield break;
        }

        /// <summary>
        /// Buff additions go to both the event and the battle events dispatcher, while BuffEnded
        /// below only raises its event.
        /// </summary>
        private IEnumerator PerformBuffAddedNotification(BuffAddedData buffAddedData) {
            OnBuffAdded?.Invoke(buffAddedData);
            Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(new BattleEventBuffAdded { Data = buffAddedData });

            yield break;
        }

        private IEnumerator PerformBuffEndedNotification(BuffEndedData buffEndedData) {
            OnBuffEnded?.Invoke(buffEndedData);

            yield break;
        }

        private IEnumerator PerformPlayAbilityAnimationInstruction(PlayAnimationData data) {
            OnPlayAnimationInstruction?.Invoke(data);

            yield break;
        }

        /// <summary>
        /// Wraps a single dispatch in a coroutine so it can be queued after the field changes it
        /// concludes.
        /// </summary>
        private IEnumerator DispatchBattleEvent<T>(T battleEvent) where T : AbstractBattleEvent {
            Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(battleEvent);

            yield break;
        }

        private IEnumerator PerformBlockSpell(BlockSpellData data) {
            OnBlockSpellDataInstruction?.Invoke(data);

            yield break;
        }

        /// <summary>
        /// Applies a status in three steps: opponent id and game mode, then battle id, turn number
        /// and turn owner, then the raw data is handed to each IBattleStatusDataHandler. An
        /// opponent change needs a nonzero new id that differs from the current one.
        /// OnOpponentChange and BattleEventOpponentChange fire only when there was a nonzero
        /// opponent before, so the first assignment is not reported as a change.
        /// </summary>
        private void ProcessStatusData(StatusData statusData) {
            MyAssert.IsNotNull(allBattleParticipantsModel, "BattlefieldController, ProcessStatusData, allBattleParticipantsModel");
            MyAssert.IsNotNull(statusData, "BattlefieldController, ProcessStatusData, statusData");
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, ProcessStatusData, battlefieldModel");

            var currentOpponentId = allBattleParticipantsModel.RightForeParticipantId;
            var newOpponentId = statusData.OpponentId;

            if (currentOpponentId != newOpponentId && newOpponentId != 0) {
                allBattleParticipantsModel.RightForeParticipantId = newOpponentId;
                OnRightParticipantIdChange?.Invoke(allBattleParticipantsModel.RightForeParticipantId);

                if (currentOpponentId != 0) {
                    OnOpponentChange?.Invoke();
                    Convergence.Ask<IBattleEventsDispatcher>().DispatchEvent(new BattleEventOpponentChange(newOpponentId));
                }

                // Equal left and right ids mean Sparring, otherwise Classic. Each model is written
                // only when its value differs, but OnGameModeChange fires whenever both ids are
                // good, even if the mode stayed the same.
                if (allBattleParticipantsModel.IsLeftParticipantIdGood && allBattleParticipantsModel.IsRightParticipantIdGood) {
                    var newGameMode = allBattleParticipantsModel.LeftForeParticipantId == allBattleParticipantsModel.RightForeParticipantId
                        ? GameModes.Sparring
                        : GameModes.Classic;

                    if (battlefieldModel.GameMode != newGameMode) {
                        battlefieldModel.GameMode = newGameMode;
                    }

                    if (allBattleParticipantsModel.GameMode != newGameMode) {
                        allBattleParticipantsModel.GameMode = newGameMode;
                    }

                    OnGameModeChange?.Invoke();
                }
            }

            var oldTurnId = battlefieldModel.TurnNumber;
            var oldIsMyTurn = battlefieldModel.IsMyTurn;

            // A status with BattleId 0 leaves the turn fields alone. Example: old TurnNumber 4 and
            // new 5 raises OnBattleTurnChange with the old and new IsMyTurn plus the two Kostyl
            // events, while going from -1 to 1 raises nothing. In the turn event, UserOneId is the
            // side that now moves: the left fore id when IsMyTurn is true, otherwise the right.
            if (statusData.BattleId != 0) {
                battlefieldModel.BattleId = statusData.BattleId;
                battlefieldModel.TurnNumber = statusData.TurnNumber;
                battlefieldModel.IsMyTurn = statusData.IsMyTurn;

                var isBattleResolved = oldTurnId != -1 && oldTurnId != statusData.TurnNumber;

                if (isBattleResolved) {
                    OnBattleTurnChange?.Invoke(oldIsMyTurn, statusData.IsMyTurn);
                    var eventsDispatcher = Convergence.Ask<IBattleEventsDispatcher>();
                    eventsDispatcher.DispatchEvent(new BattleEventActionDoneKostyl());
                    eventsDispatcher.DispatchEvent(new BattleEventTurnChangeKostyl {
                        NotificationData = new InstantNotificationData {
                            Type = InstantNotificationTypes.OwnerTurn,
                            UserOneId = statusData.IsMyTurn ? allBattleParticipantsModel.LeftForeParticipantId : allBattleParticipantsModel.RightForeParticipantId,
                            UserTwoId = statusData.IsMyTurn ? allBattleParticipantsModel.RightForeParticipantId : allBattleParticipantsModel.LeftForeParticipantId
                        }
                    });
                }
            }

            MyAssert.IsNotNull(Convergence, "BattlefieldController, ProcessStatusData, Convergence");
            Convergence.AskAll<IBattleStatusDataHandler>()
                       .ForEach(handler => handler.HandleBattleStatusData(statusData));
        }

        public IBattlefieldModel GetBattleModel() {
            return battlefieldModel;
        }

        /// <summary>
        /// A position with no chip reports ChipTypes.Empty.
        /// </summary>
        public ChipTypes GetChipTypeByPosition(Vector3Int position) {
            MyAssert.IsNotNull(battlefieldModel, "BattlefieldController, GetChipTypeByPosition, battlefieldModel");
            var chip = battlefieldModel.GetChipAtPosition(position);

            return chip != null ? chip.ChipType : ChipTypes.Empty;
        }

        /// <summary>
        /// Gives other systems the same QueueProcessor this controller enqueues its battle work on.
        /// </summary>
        public QueueProcessor GetQueueProcessor() {
            return queue;
        }

        #endregion Methods
    }
}
