/*
 * Runs a scripted battle tutorial on a local 6x6 battlefield: it builds the field and participant
 * models, downloads a step list as XML for the player's race, and replays each step as a queued
 * coroutine that drives those models. ProcessSteps walks the steps and hands each to the
 * QueueProcessor, but it stalls whenever a message, move or ability step has raised one of the
 * three awaiting flags. The dialog callback and the two user-input responder methods clear those
 * flags and so let the script continue. Run must be called first, and a "shutdown" step or
 * OnDestroy ends the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle.Battlefield;
using Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;
// The message display (051) implements this one of 184's twins.
using IBattleTutorialMessageDisplay = Prividex.Code.Common.Abstractions.UI.MessageDisplay.IBattleTutorialMessageDisplay;

namespace Prividex.Code.Modules.UI.BattleTutorial {
    /// <summary>
    /// Acts as the responder for chip-swap and ability input during the tutorial, so the player's
    /// real input moves the script forward.
    /// </summary>
    internal class BattleTutorialFieldController : MonoBehaviour, IBattleSwapChipsUserInputResponder, IBattleUseAbilityUserInputResponder {
        private IBattlefieldModel battlefieldModel;
        private IGlobalPreloader preloader;
        private IConvergence convergence;
        private IMessageDisplay messageDisplay;
        
        /// <summary>
        /// Set by an "await_move" step and cleared only after the player's swap has played out, in
        /// PerformSwapChipsByUserInput.
        /// </summary>
        private bool awaitingMoveInput;
        /// <summary>
        /// Set by an "await_ability" step and cleared by PerformUseAbilityUserInput once the player
        /// uses any ability.
        /// </summary>
        private bool awaitingAbilityInput;
        /// <summary>
        /// Set as soon as a "message" step is read, before the message is shown, and cleared by the
        /// message's close callback.
        /// </summary>
        private bool awaitingDialogInput;
        
        /// <summary>
        /// Added to this GameObject in Run, and then used by both the script steps and the
        /// player-input handlers.
        /// </summary>
        private QueueProcessor queue;
        
        private QueueProcessor.DontYield dontYield;
        private IRawLocalizationDataProvider localization;
        private ICurrentPlayerModelProvider playerModelProvider;
        private IAllBattleParticipantsModel participantsModel;
        private IBattleAvatarsPathProvider avatarsPaths;
        private ITexturesFactory texturesFactory;
        private ITweener tweener;
        /// <summary>
        /// Holds the running turn-timer countdown, if any. It is killed before each "tween_timer"
        /// step, before each player swap, when the tween completes, and in OnDestroy.
        /// </summary>
        private ITween timerTween;


        private IBattleTutorialMessageDisplay tutorialMessageDisplay;
        private IBattlefieldView battlefieldView;
        private GameObject battlefield;
        private IAllBattleParticipantsView participantsView;
        private IBattlefieldModelFactory battlefieldModelFactory;
        private IAllBattleParticipantsModelFactory participantsModelFactory;

        /// <summary>
        /// Invoked once, as the last action of PerformShutdown, after the views and models have
        /// been torn down.
        /// </summary>
        private Action finishCallback;

        private IBattleEventsDispatcher eventsDispatcher;


        /// <summary>
        /// The fields must be filled before InitializeBattlefieldCoroutine starts, because that
        /// coroutine and every step use them. Registration here pairs with the Unregister call in
        /// OnDestroy.
        /// </summary>
        internal void Run(IConvergence convergence, GameObject battlefield, Action finishCallback) {
            this.finishCallback = finishCallback;
            this.battlefield = battlefield;
            queue = gameObject.AddComponent<QueueProcessor>();
            dontYield = new QueueProcessor.DontYield();
            
            this.convergence = convergence;
            convergence.Register(this);

            preloader = convergence.Ask<IGlobalPreloader>();
            messageDisplay = convergence.Ask<IMessageDisplay>();
            tutorialMessageDisplay = convergence.Ask<IBattleTutorialMessageDisplay>();
            localization = convergence.Ask<IRawLocalizationDataProvider>();
            playerModelProvider = convergence.Ask<ICurrentPlayerModelProvider>();
            avatarsPaths = convergence.Ask<IBattleAvatarsPathProvider>();
            texturesFactory = convergence.Ask<ITexturesFactory>();
            tweener = convergence.Ask<ITweener>();
            eventsDispatcher = convergence.Ask<IBattleEventsDispatcher>();
            
            
            StartCoroutine(InitializeBattlefieldCoroutine());
        }


        /// <summary>
        /// Creates both models from their factories and binds them to the views found on the
        /// battlefield object. It marks the field as a tutorial with 6x6 size, turn -1 and Classic
        /// mode, then tells every INewBattlefieldResponder about the new field before loading
        /// starts.
        /// </summary>
        private IEnumerator InitializeBattlefieldCoroutine() {
            battlefieldView = battlefield.GetComponent<IBattlefieldView>();
            battlefieldView.Run();
            battlefieldView.ShowBattleWaiting = false;
            
            battlefieldModelFactory = convergence.Ask<IBattlefieldModelFactory>();
            battlefieldModel = battlefieldModelFactory.CreateModel();
            battlefieldView.SetModel(battlefieldModel);

            battlefieldModel.IsTutorialBattle = true;
            battlefieldModel.SetSizes(6, 6);
            // Starting at -1 means that the first "status" step, whose turn number defaults to 1,
            // counts as a turn change and fires the turn-change events.
            battlefieldModel.TurnNumber = -1;
            battlefieldModel.ChipsSprites = convergence.Ask<IBattleChipsAtlassing>().GetDefaultChipSprites();
            battlefieldModel.GameMode = GameModes.Classic;
            
            participantsView = battlefield.GetComponent<IAllBattleParticipantsView>();
            participantsView.Run(tweener);
            
            participantsModelFactory = convergence.Ask<IAllBattleParticipantsModelFactory>();
            participantsModel = participantsModelFactory.CreateModel();
            participantsView.SetModel(participantsModel);
            
            convergence.AskAll<INewBattlefieldResponder>().ForEach(responder =>
                responder.RespondToNewBattlefield(battlefield, battlefieldModel, participantsModel));

            // Waits one frame after the new-battlefield responders have run, and only then shows
            // the preloader and requests the script.
            yield return null;
            preloader.LoadBegin();
            LoadTrainingData();
        }


        /// <summary>
        /// Builds the script URL from the player's race as an integer. For example, race 2 becomes
        /// ".../xml/training/battle_training_race_2.xml". Each direct child of the root element is
        /// taken as one step, in document order.
        /// </summary>
        private void LoadTrainingData() {
            var playerModel = playerModelProvider.GetPlayerModel();
            var url = $"{convergence.Ask<IMainHostNameProvider>().GetMainHostUrl()}xml/training/battle_training_race_{(int)playerModel.Race}.xml";
            convergence.Ask<IXmlLoader>().FetchAsync(url, (xDocument) => {
                preloader.LoadEnd();
    
                var steps = xDocument?.Root?.Elements().ToList();
                // A missing document or root element shows the generic error, and no steps run at
                // all.
                if (steps == null) {
                    preloader.LoadEnd();
                    messageDisplay.ShowUnknownErrorMessage();
                    return;
                }
    
                StartCoroutine(ProcessSteps(steps));
            }, (error) => {
                preloader.LoadEnd();
                messageDisplay.ShowConnectionErrorMessage();
            }, false, true);
        }
        
        
        /// <summary>
        /// Dispatches on each element's name. Unknown names are skipped silently. The "await_move"
        /// and "await_ability" steps only raise their flag and enqueue nothing.
        /// </summary>
        private IEnumerator ProcessSteps(List<XElement> stepsDatas) {
            awaitingDialogInput = awaitingAbilityInput = awaitingMoveInput = false;
            
            foreach (var stepData in stepsDatas) {
                // Waits until no flag is set. The loop does not wait for queued coroutines to
                // finish, so several non-blocking steps can be enqueued in a row before the next
                // flag stalls it.
                while (!(!awaitingMoveInput && !awaitingAbilityInput) || awaitingDialogInput) {
                    yield return null;
                }

                var stepName = stepData.Name.ToString();
                switch (stepName) {
                    case "init":
                        queue.Enqueue(PerformInitBattle(stepData));
                        break;
                    
                    case "participants":
                        queue.Enqueue(PerformInitParticipants(stepData));
                        break;
                    
                    case "spells_list":
                        queue.Enqueue(PerformSpellsList(stepData));
                        break;

                    case "status":
                        queue.Enqueue(PerformStatus(stepData));
                        break;

                    case "tween_timer":
                        queue.Enqueue(PerformTweenTimer(stepData));
                        break;

                    case "new_table":
                        queue.Enqueue(PerformMakeNewTable(stepData));
                        break;

                    case "drop_table":
                        queue.Enqueue(PerformDropTable());
                        break;

                    case "indicate":
                        queue.Enqueue(PerformIndicate(stepData));
                        break;

                    case "message":
                        // The flag is raised here rather than inside PerformShowMessage, so the
                        // very next step is already held back even before the queued message is
                        // shown.
                        awaitingDialogInput = true;
                        queue.Enqueue(PerformShowMessage(stepData));
                        break;

                    case "restrict_move":
                        queue.Enqueue(PerformRestrictMove(stepData));
                        break;

                    case "restrict_move_release":
                        queue.Enqueue(PerformRestrictMoveRelease());
                        break;

                    case "await_move":
                        awaitingMoveInput = true;
                        break;

                    case "await_ability":
                        awaitingAbilityInput = true;
                        break;

                    case "ability_effect":
                        queue.Enqueue(PerformAbilityEffect(stepData));
                        break;
                    
                    case "collect":
                        queue.Enqueue(PerformCollect(stepData));
                        break;

                    case "notification":
                        queue.Enqueue(PerformNotification(stepData));
                        break;
                    
                    case "fall":
                        queue.Enqueue(PerformFall(stepData));
                        break;
                    
                    case "sleep":
                        queue.Enqueue(PerformSleep(stepData));
                        break;
                    
                    case "swap":
                        queue.Enqueue(PerformSwap(stepData));
                        break;
                    
                    case "modify_participant":
                        queue.Enqueue(PerformClientChange(stepData));
                        break;
                    
                    case "modify_participant_extended":
                        queue.Enqueue(PerformClientChangeExtended(stepData));
                        break;
                    
                    case "shutdown":
                        queue.Enqueue(PerformShutdown());
                        break;
                }
            }
        }


        /// <summary>
        /// Sends a play-animation instruction to every registered responder, as if it had come from
        /// the server. The user id defaults to 1 and the effect id defaults to 0.
        /// </summary>
        private IEnumerator PerformAbilityEffect(XElement stepData) {
            var effectData = new PlayAnimationData {
                UserId = int.Parse(stepData.Attribute("uid")?.Value ?? "1"),
                AbilityEffectId = int.Parse(stepData.Attribute("effect_id")?.Value ?? "0")
            };
            convergence.AskAll<IBattlePlayAnimationInstructionResponder>().ForEach(responder =>
                responder.RespondToPlayAnimationInstruction(effectData));
            yield break;
        }
        
        
        /// <summary>
        /// Builds an instant notification from the attributes and sends it to every
        /// IBattleNotificationFromServerResponder. Any missing attribute becomes 0.
        /// </summary>
        private IEnumerator PerformNotification(XElement stepData) {
             var notificationData = new InstantNotificationData {
                Type = (InstantNotificationTypes) byte.Parse(stepData.Attribute("type")?.Value ?? "0"),
                UserOneId = int.Parse(stepData.Attribute("invoker_id")?.Value ?? "0"),
                UserTwoId = int.Parse(stepData.Attribute("target_id")?.Value ?? "0"),
                Value = int.Parse(stepData.Attribute("value")?.Value ?? "0")
            };
            convergence.AskAll<IBattleNotificationFromServerResponder>().ForEach(responder =>
                responder.RespondToBattleNotificationFromServer(notificationData));
            yield break;
        }


        /// <summary>
        /// The teardown order matters. The coroutines and the queue are stopped first so that no
        /// later step touches the field. Then the views shut down and the battlefield object is
        /// destroyed, responders and the event dispatcher are notified, and the models are cleared
        /// and returned to their factories. The finish callback runs last.
        /// </summary>
        private IEnumerator PerformShutdown() {
            StopAllCoroutines();
            queue.StopQueueProcessor();
            queue.Clear();
            
            battlefieldView?.Shutdown();
            participantsView?.Shutdown();
            if(battlefield != null) {
                GameObject.Destroy(battlefield);
                battlefield = null;
            }
            convergence.AskAll<IBattlefieldDestroyedResponder>().ForEach(responder =>
                responder.RespondToBattlefieldDestroyed());
            eventsDispatcher.DispatchEvent(new BattleEventBattleShutdown());
            battlefieldModel.Clear();
            participantsModel.Clear();
            battlefieldModelFactory.ReturnToFactory(battlefieldModel);
            participantsModelFactory.ReturnToFactory(participantsModel);

            finishCallback();
            yield break;
        }


        /// <summary>
        /// Parses each "spell" child into an AbilityData. Only the Spell and Consumable types are
        /// kept, each in its own list, and any other type is dropped. Both lists go to every
        /// ISpellsListArriveResponder, with the user id defaulting to 1.
        /// </summary>
        private IEnumerator PerformSpellsList(XElement stepData) {
            var userId =  int.Parse(stepData.Attribute("uid")?.Value ?? "1");

            var spellsList = new List<AbilityData>();
            var consumablesList = new List<AbilityData>();
            var rawList = stepData.Elements("spell").ToList();
            foreach (var rawItem in rawList) {
                var spell = new AbilityData {
                    Type = (AbilityTypes) byte.Parse(rawItem.Attribute("type")?.Value ?? "0"),
                    Id = int.Parse(rawItem.Attribute("id")?.Value ?? "-1"),
                    EffectId = int.Parse(rawItem.Attribute("effect_id")?.Value ?? "-1"),
                    Amount = int.Parse(rawItem.Attribute("amount")?.Value ?? "0"),
                    GameModesBitMask = 1
                };
                
                var manaDictionary = new Dictionary<ManaKinds, int>();
                var requirements = rawItem.Element("requirements")?.Elements("mana").ToList();
                if(requirements != null) {
                    foreach (var requirement in requirements) {
                        var kind = (ManaKinds) byte.Parse(requirement.Attribute("kind")?.Value ?? "-1");
                        var value = int.Parse(requirement.Attribute("value")?.Value ?? "0");
                        // Dictionary.Add throws if the same mana kind appears twice inside one
                        // spell's requirements.
                        manaDictionary.Add(kind, value);
                    }
                }

                spell.ManaPointsByKind = manaDictionary;
                switch (spell.Type) {
                    case AbilityTypes.Spell:
                        spellsList.Add(spell);
                        break;
                    case AbilityTypes.Consumable:
                        consumablesList.Add(spell);
                        break;
                }
            }

            convergence.AskAll<ISpellsListArriveResponder>().ForEach(responder =>
                responder.RespondToSpellsListArrive(userId, spellsList, consumablesList));
            yield break;
        }


        /// <summary>
        /// Updates one participant's health, avatar and current mana from a single element. When
        /// the id matches the player's own id, the player's combat avatar is used with its
        /// "files/avatars/" prefix removed, and the XML avatar is ignored.
        /// </summary>
        private IEnumerator PerformClientChangeExtended(XElement stepData) {
            var playerModel = playerModelProvider.GetPlayerModel();
            
            var id = int.Parse(stepData.Attribute("id")?.Value ?? "0");
            var isMe = id == participantsModel.LeftForeParticipantId;
            var hp = int.Parse(stepData.Attribute("hp")?.Value ?? "1");
            var maxHp = int.Parse(stepData.Attribute("max_hp")?.Value ?? "1");
            var avatarName = isMe ? playerModel.CombatAvatarImageName.Replace("files/avatars/", "") : stepData.Attribute("avatar")?.Value;

            var maxManaKinds = new Dictionary<ManaKinds, int>();
            var manas = stepData.Elements("mana").ToList();
            // Builds the mana map from the "mana" children. ToDictionary throws on a repeated
            // kind.
            var currentManaKinds = manas.ToDictionary(xElement => (ManaKinds)byte.Parse(xElement.Attribute("kind")?.Value ?? "0"), xElement => int.Parse(xElement.Attribute("value")?.Value ?? "0"));

            var extendedClientData = new ExtendedClientData {
                UserId = id,
                MaximumHealthPoints = maxHp,
                CurrentHealthPoints = hp,
                AvatarName = avatarName,
                MaximumManaPointsByKind = maxManaKinds,
                CurrentManaPointsByKind = currentManaKinds
            };
            ProcessExtendedClientData(extendedClientData);
            yield return dontYield;
        }


        /// <summary>
        /// Changes only the id and the current and maximum health, through
        /// participantsModel.ChangeClient. Missing health attributes default to 1.
        /// </summary>
        private IEnumerator PerformClientChange(XElement stepData) {
            var clientData = new MainClientData {
                UserId = int.Parse(stepData.Attribute("id")?.Value ?? "0"),
                CurrentHealthPoints = int.Parse(stepData.Attribute("hp")?.Value ?? "1"),
                MaximumHealthPoints = int.Parse(stepData.Attribute("max_hp")?.Value ?? "1")
            };
            
            participantsModel.ChangeClient(clientData);
            yield break;
        }


        /// <summary>
        /// A "value" of "false", or no value at all, only stops the current countdown. A "value" of
        /// "true" also starts a new one from the current remaining seconds.
        /// </summary>
        private IEnumerator PerformTweenTimer(XElement stepData) {
            timerTween?.Kill();
            timerTween = null;
            var shouldBeTweenedByTimer = bool.Parse(stepData.Attribute("value")?.Value ?? "false");
            if (shouldBeTweenedByTimer) {
                TweenTurnTimer();
            }

            yield return dontYield;
        }


        /// <summary>
        /// While each animated field change plays, the field is blocked for that animation's timing
        /// plus padding, then unblocked. The same pattern is used for swap, fall and collect.
        /// </summary>
        private IEnumerator PerformDropTable() {
            battlefieldModel.PerformWholeFieldDrop();
            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.FullDrop + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
        }


        /// <summary>
        /// The left fore participant is the player and the right fore participant is the opponent.
        /// Any flag not given in the step defaults to false, so each step also clears indications
        /// it does not name.
        /// </summary>
        private IEnumerator PerformIndicate(XElement stepData) {
            var isPlayerAvatarIndicated = bool.Parse(stepData.Attribute("player_avatar")?.Value ?? "false");
            var isOpponentAvatarIndicated = bool.Parse(stepData.Attribute("opponent_avatar")?.Value ?? "false");
            var isPlayerHealthBulbIndicated = bool.Parse(stepData.Attribute("player_health")?.Value ?? "false");
            var isOpponentHealthBulbIndicated = bool.Parse(stepData.Attribute("opponent_health")?.Value ?? "false");
            var isPlayerFirstAbilityIndicated = bool.Parse(stepData.Attribute("player_first_ability")?.Value ?? "false");
            var isOpponentFirstAbilityIndicated = bool.Parse(stepData.Attribute("opponent_first_ability")?.Value ?? "false");
            
            participantsModel.GetLeftForeParticipant()
                .SetIndications(isPlayerAvatarIndicated, isPlayerHealthBulbIndicated, isPlayerFirstAbilityIndicated);
            participantsModel.GetRightForeParticipant()
                .SetIndications(isOpponentAvatarIndicated, isOpponentHealthBulbIndicated, isOpponentFirstAbilityIndicated);

            yield return dontYield;
        }


        /// <summary>
        /// Swaps two cells from the script, not from player input. Missing coordinates default to
        /// 0.
        /// </summary>
        private IEnumerator PerformSwap(XElement stepData) {
            var fromCell = new Vector3Int(int.Parse(stepData.Attribute("x1")?.Value ?? "0"), int.Parse(stepData.Attribute("y1")?.Value ?? "0"), 0);
            var toCell = new Vector3Int(int.Parse(stepData.Attribute("x2")?.Value ?? "0"), int.Parse(stepData.Attribute("y2")?.Value ?? "0"), 0);
            battlefieldModel.PerformSwap(fromCell, toCell);
            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipSwap + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
        }


        /// <summary>
        /// Pauses the queue for a whole number of seconds, 3 by default.
        /// </summary>
        private static IEnumerator PerformSleep(XElement stepData) {
            yield return new WaitForSeconds(
                int.Parse(stepData.Attribute("seconds")?.Value ?? "3")
            );
        }


        /// <summary>
        /// The x and y attributes form a direction vector for the chip fall. For example, x=0 and
        /// y=-1 gives (0,-1,0).
        /// </summary>
        private IEnumerator PerformFall(XElement stepData) {
            var changeData = new FallChipsInDirectionData {
                Direction = new Vector3Int(
                    int.Parse(stepData.Attribute("x")?.Value ?? "0"),
                    int.Parse(stepData.Attribute("y")?.Value ?? "0"),
                    0
                )
            };
            battlefieldModel.PerformChipsFall(changeData);
            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipFall + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
        }


        /// <summary>
        /// Collects the chips at the listed cells. A "chip" element without coordinates becomes the
        /// cell (-1,-1).
        /// </summary>
        private IEnumerator PerformCollect(XElement stepData) {
            var cells = new List<Vector3Int>();
            var rawList = stepData.Elements("chip").ToList();
            foreach (var rawItem in rawList) {
                cells.Add(new Vector3Int(
                    int.Parse(rawItem.Attribute("x")?.Value ?? "-1"),
                    int.Parse(rawItem.Attribute("y")?.Value ?? "-1"),
                    0
                ));
            }
            var changeData = new CollectCustomChipsData {
                Cells = cells   
            };
            battlefieldModel.PerformCustomChipsCollection(changeData);
            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipCollect + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
        }


        /// <summary>
        /// Sets a two-cell restriction only when "indicate" is true and neither cell is (0,0),
        /// because (0,0) has magnitude 0. For example, x1=0 y1=0 gives an empty list. An empty list
        /// is a different value from the null that "restrict_move_release" assigns.
        /// </summary>
        private IEnumerator PerformRestrictMove(XElement stepData) {
            var cellOne = new Vector3Int {
                x = int.Parse(stepData.Attribute("x1")?.Value ?? "0"),
                y = int.Parse(stepData.Attribute("y1")?.Value ?? "0")
            };
            var cellTwo = new Vector3Int {
                x = int.Parse(stepData.Attribute("x2")?.Value ?? "0"),
                y = int.Parse(stepData.Attribute("y2")?.Value ?? "0")
            };
            var indicate = bool.Parse(stepData.Attribute("indicate")?.Value ?? "false");
            
            if(indicate && cellOne.magnitude != 0 && cellTwo.magnitude != 0) {
                battlefieldModel.MoveRestriction = new List<Vector3Int> {
                    cellOne, cellTwo
                };
            } else {
                battlefieldModel.MoveRestriction = new List<Vector3Int>();
            }

            yield return dontYield;
        }


        private IEnumerator PerformRestrictMoveRelease() {
            battlefieldModel.MoveRestriction = null;
            
            yield return dontYield;
        }


        /// <summary>
        /// Reads the chip types and levels in XML order into a fixed 6x6 BattlefieldData. The model
        /// is initialized after a short pause, and input stays blocked until the appearance
        /// animation should be done.
        /// </summary>
        private IEnumerator PerformMakeNewTable(XElement tableData) {
            var chips = new List<ChipData>();
            var rawChips = tableData.Elements("chip").ToList();
            foreach (var rawChip in rawChips) {
                var chipType = (ChipTypes) byte.Parse(rawChip.Attribute("type")?.Value ?? "0");
                var level = byte.Parse(rawChip.Attribute("level")?.Value ?? "0");
                chips.Add(new ChipData {
                    Type = chipType,
                    Level = level
                });
            }

            var gameData = new BattlefieldData {
                FieldWidth = 6,
                FieldHeight = 6,
                Chips = chips
            };

            var settings = convergence.Ask<ISettings>();
            // The animation-speed setting is read again on every new table. With faster
            // animations, the shared multiplier is set to 0.5.
            Timings.TimingsMultiplier = settings.GetSetting(BoolSettings.FasterBattleAnimations) ? .5f : 1f;
            
            yield return new WaitForSeconds(.25f);
            battlefieldModel.Initialize(gameData);
            battlefieldModel.IsInteractionBlocked = true;
            // The wait is the base appearance time plus a per-chip delay for all 36 cells (6 times
            // 6), plus padding.
            yield return new WaitForSeconds(
                Timings.InitialAppearance +
                Timings.DelayInAppearanceForEachChip * gameData.FieldWidth * gameData.FieldHeight +
                Timings.Padding
            );
            battlefieldModel.IsInteractionBlocked = false;
        }


        /// <summary>
        /// Player swaps are queued rather than applied at once, so they play after any script steps
        /// still waiting in the queue.
        /// </summary>
        public void RespondToSwapChipsUserInput(byte cellOneX, byte cellOneY, byte cellTwoX, byte cellTwoY) {
            queue.Enqueue(PerformSwapChipsByUserInput(cellOneX, cellOneY, cellTwoX, cellTwoY));
        }


        /// <summary>
        /// Every argument is ignored, and any ability use counts as the awaited one.
        /// </summary>
        public void RespondToUseAbilityUserInput(int battleId, byte abilityType, int abilityId, short targetFlag, int targetData) {
            queue.Enqueue(PerformUseAbilityUserInput());
        }


        /// <summary>
        /// If a fake swap is shown and the player chose a different pair, the fake pair is swapped
        /// again and then the player's pair is swapped. If the player chose the same pair, the fake
        /// swap is kept as the real one. After the animation wait, the move flag is cleared and the
        /// move is reported as confirmed.
        /// </summary>
        private IEnumerator PerformSwapChipsByUserInput(byte cellOneX, byte cellOneY, byte cellTwoX, byte cellTwoY) {
            timerTween?.Kill();
            timerTween = null;
            
            var fromCell = new Vector3Int(cellOneX, cellOneY, 0);
            var toCell = new Vector3Int(cellTwoX, cellTwoY, 0);
            
            if (battlefieldModel.IsFakeSwapInEffect) {
                if (battlefieldModel.FakeSwapFrom != fromCell || battlefieldModel.FakeSwapTo != toCell) {
                    battlefieldModel.PerformSwap(battlefieldModel.FakeSwapFrom, battlefieldModel.FakeSwapTo);
                    battlefieldModel.PerformSwap(fromCell, toCell);
                }
                battlefieldModel.IsFakeSwapInEffect = false;
            } else {
                battlefieldModel.PerformSwap(fromCell, toCell);
            }

            battlefieldModel.IsInteractionBlocked = true;
            yield return new WaitForSeconds(Timings.ChipSwap + Timings.Padding);
            battlefieldModel.IsInteractionBlocked = false;
            
            awaitingMoveInput = false;
            convergence.AskAll<IBattleMoveConfirmedByServerResponder>().ForEach(responder => responder.RespondToBattleMoveConfirmedByServer());
        }


        private IEnumerator PerformUseAbilityUserInput() {
            awaitingAbilityInput = false;
            yield return dontYield;
        }
        
        
        /// <summary>
        /// Applies a status step as if it came from the server. Missing attributes give battle 1,
        /// opponent 2, turn 1, the player's turn and a 0-second timer.
        /// </summary>
        private IEnumerator PerformStatus(XElement stepData) {
            var statusData = new StatusData {
                BattleId = int.Parse(stepData.Attribute("battle_id")?.Value ?? "1"),
                OpponentId = int.Parse(stepData.Attribute("opp_id")?.Value ?? "2"),
                IsOpponentPresent = bool.Parse(stepData.Attribute("is_opp_present")?.Value ?? "true"),
                TurnNumber = int.Parse(stepData.Attribute("turn_number")?.Value ?? "1"),
                IsMyTurn = bool.Parse(stepData.Attribute("is_my_turn")?.Value ?? "true"),
                TimerRemainingSeconds = short.Parse(stepData.Attribute("timer_seconds")?.Value ?? "0")
            };

            
            var myOldOpponentId = participantsModel.RightForeParticipantId;
            var myNewOpponentId = statusData.OpponentId;
            // The game mode is changed only when the opponent id changes and both participant ids
            // are valid. Equal left and right ids mean Pve, and different ids mean Classic.
            if (myOldOpponentId != myNewOpponentId) {
                participantsModel.RightForeParticipantId = myNewOpponentId;
                if (participantsModel.IsLeftParticipantIdGood && participantsModel.IsRightParticipantIdGood) {
                    var newGameMode = participantsModel.LeftForeParticipantId == participantsModel.RightForeParticipantId 
                        ? GameModes.Pve : GameModes.Classic;
                    
                    if (battlefieldModel.GameMode != newGameMode) {
                        battlefieldModel.GameMode = newGameMode;
                    }
                    if (participantsModel.GameMode != newGameMode) {
                        participantsModel.GameMode = newGameMode;
                    }
                }
            }

            // Both the old turn number and the old turn owner are captured before the model is
            // overwritten, because the turn-change events below need them.
            var hasTurnChanged = battlefieldModel.TurnNumber != statusData.TurnNumber;
            var wasMyTurn = battlefieldModel.IsMyTurn;
            
            battlefieldModel.BattleId = statusData.BattleId;
            battlefieldModel.TurnNumber = statusData.TurnNumber;
            battlefieldModel.IsMyTurn = statusData.IsMyTurn;
            battlefieldModel.TimerRemainingSeconds = statusData.TimerRemainingSeconds;
            
            if (hasTurnChanged) {
                var leftId = participantsModel.LeftForeParticipantId;
                var rightId = participantsModel.RightForeParticipantId;
                eventsDispatcher.DispatchEvent(new BattleEventActionDoneKostyl());
                // UserOneId is whoever now has the turn. For example, with is_my_turn=false,
                // UserOneId is the right (opponent) id and UserTwoId is the left id.
                eventsDispatcher.DispatchEvent(new BattleEventTurnChangeKostyl {
                    NotificationData = new InstantNotificationData {
                        Type = InstantNotificationTypes.OwnerTurn,
                        UserOneId = statusData.IsMyTurn ? leftId : rightId,
                        UserTwoId = statusData.IsMyTurn ? rightId : leftId
                    }
                });
                convergence.AskAll<IBattleTurnChangeResponder>().ForEach(responder => responder.RespondToBattleTurnChange(wasMyTurn, statusData.IsMyTurn));
            }
            
            convergence.AskAll<IBattleStatusDataHandler>().ForEach(handler => handler.HandleBattleStatusData(statusData));
            yield return dontYield;
        }
        
        
        /// <summary>
        /// The participant is looked up before the model processes the data, so the avatar can be
        /// set on it afterwards. An avatar name containing ".swf" is changed to ".webm". A ".webm"
        /// name is set as a video URL under the avatars directory, and any other name is loaded as
        /// a remote texture and assigned when it arrives.
        /// </summary>
        private void ProcessExtendedClientData(ExtendedClientData extendedClientData) {
            var participantModel = participantsModel.GetParticipantById(extendedClientData.UserId);
            
            var avatarName = extendedClientData.AvatarName;
            participantsModel.ProcessExtendedClientData(extendedClientData);

            if (avatarName.IndexOf(".swf", StringComparison.Ordinal) != -1) {
                avatarName = avatarName.Replace(".swf", ".webm");
            }
            if (avatarName.IndexOf(".webm", StringComparison.Ordinal) != -1) {
                participantModel.AvatarVideoUrl = avatarsPaths.GetPathToBattleAvatarsDirectory() + avatarName;
            } else {
                texturesFactory.GetRemoteTextureAsync(avatarsPaths.GetPathToBattleAvatarsDirectory() + extendedClientData.AvatarName,
                    texture2D => participantModel.AvatarTexture = texture2D);
            }
        }


        /// <summary>
        /// Animates TimerRemainingSeconds on the battlefield model toward 0, reading and writing it
        /// through the given delegates, with the current remaining seconds also passed as the last
        /// argument. The completion callback clears timerTween, so a finished countdown is not
        /// killed again.
        /// </summary>
        private void TweenTurnTimer() {
            timerTween = tweener.TweenAnythingTo(
                () => battlefieldModel.TimerRemainingSeconds,
                value => battlefieldModel.TimerRemainingSeconds = value,
                0,
                battlefieldModel.TimerRemainingSeconds
                );
            timerTween.OnComplete(() => {
                timerTween.Kill();
                timerTween = null;
            });
        }


        /// <summary>
        /// Must come before "participants", "modify_participant_extended" and "status", which
        /// compare ids against the left fore participant id that is set here. Defaults to 1.
        /// </summary>
        private IEnumerator PerformInitBattle(XElement stepData) {
            var userId = int.Parse(stepData.Attribute("my_id")?.Value ?? "1");
            participantsModel.LeftForeParticipantId = userId;
            battlefieldModel.UserId = userId;
            yield return dontYield;
        }


        /// <summary>
        /// Parses every "participant" into basic and extended data. For the player's own id, the
        /// player's nickname and combat avatar are used. Other participants get a localized
        /// nickname from a key, and the avatar from the XML.
        /// </summary>
        private IEnumerator PerformInitParticipants(XElement stepData) {
            var basicClientDatas = new List<MainClientData>();
            var extendedClientDatas = new List<ExtendedClientData>();
            var rawClientDatas = stepData.Elements("participant").ToList();
            
            var playerModel = playerModelProvider.GetPlayerModel();
            
            foreach (var rawClientData in rawClientDatas) {
                var id = int.Parse(rawClientData.Attribute("id")?.Value ?? "0");
                var isMe = id == participantsModel.LeftForeParticipantId;
                
                var teamId = byte.Parse(rawClientData.Attribute("team_id")?.Value ?? "0");
                var nickname = isMe ? playerModel.Nickname : localization.GetLocalizedString(rawClientData.Attribute("nickname")?.Value ?? "EMPTY.STRING");
                var level = byte.Parse(rawClientData.Attribute("level")?.Value ?? "1");
                
                var hp = int.Parse(rawClientData.Attribute("hp")?.Value ?? "1");
                var maxHp = int.Parse(rawClientData.Attribute("max_hp")?.Value ?? "1");
                var avatarName = isMe ? playerModel.CombatAvatarImageName.Replace("files/avatars/", "") : rawClientData.Attribute("avatar")?.Value;

                // Fill the BASIC client data
                basicClientDatas.Add(new MainClientData {
                    UserId = id,
                    FailsafeNickname = nickname,
                    Level = level,
                    TeamId = teamId,
                    MaximumHealthPoints = maxHp,
                    CurrentHealthPoints = hp,
                });

                // Fill the EXTENDED client data
                var maxManaKinds = new Dictionary<ManaKinds, int>();
                var manas = rawClientData.Elements("mana").ToList();
                var currentManaKinds = manas.ToDictionary(xElement => (ManaKinds)byte.Parse(xElement.Attribute("kind")?.Value ?? "0"), xElement => int.Parse(xElement.Attribute("value")?.Value ?? "0"));

                extendedClientDatas.Add(new ExtendedClientData {
                    UserId = id,
                    MaximumHealthPoints = maxHp,
                    CurrentHealthPoints = hp,
                    AvatarName = avatarName,
                    MaximumManaPointsByKind = maxManaKinds,
                    CurrentManaPointsByKind = currentManaKinds
                });
            }
            
            

            // Extended data is processed only after the participants exist, because
            // ProcessExtendedClientData looks each one up by id. Nicknames are copied from the
            // failsafe value that was just set.
            participantsModel.InitializeParticipants(basicClientDatas);
            foreach (var participant in participantsModel.GetAllParticipants()) {
                participant.Nickname = participant.FailsafeNickname;
            }
            extendedClientDatas.ForEach(ProcessExtendedClientData);
            yield return dontYield;
        }


        /// <summary>
        /// Localizes the text and button label from their keys and replaces %NICKNAME% with the
        /// player's nickname. Closing the message clears the dialog flag, which lets ProcessSteps
        /// read the next step.
        /// </summary>
        private IEnumerator PerformShowMessage(XElement stepData) {
            var message = localization.GetLocalizedString(stepData.Attribute("text")?.Value ?? "EMPTY.STRING");
            message = message.Replace("%NICKNAME%", playerModelProvider.GetPlayerModel().Nickname);
            var buttonLabel = localization.GetLocalizedString(stepData.Attribute("close_button")?.Value ?? "EMPTY.STRING");
            tutorialMessageDisplay.ShowBattleTutorialMessage(
                message,
                buttonLabel,
                () => awaitingDialogInput = false
            );
            yield break;
        }
        

        /// <summary>
        /// Unregistering is null-safe in case Run was never called, and the countdown is killed so
        /// that it stops writing to the battlefield model.
        /// </summary>
        private void OnDestroy() {
            convergence?.Unregister(this);
            if (timerTween != null) {
                timerTween.Kill();
                timerTween = null;
            }
        }
    }
}
