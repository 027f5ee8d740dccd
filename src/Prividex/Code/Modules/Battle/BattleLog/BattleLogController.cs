/*
 * Turns battle events into localized battle-log lines and hands them out in order.
 * RespondToBattleEvent filters each incoming event and copies the needed data into a log-event
 * object. It attaches a coroutine to each one that will later build the text. StackAndProcess
 * buffers these objects until an action-done or shutdown event arrives, then sorts them by Order
 * and passes their coroutines to the queue. Each coroutine resolves missing nicknames from the
 * event, a per-battle cache or a server XML fetch, then fills a localization template.
 * AddColorAndDispatchMessage expands color tokens and sends the result to every registered message
 * responder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle.BattleLog.Abstractions;
using Prividex.Code.Modules.Battle.BattleLog.Events;
using Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions;
using Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.BattleLog
{
    /// <summary>
    /// Acts as the battle-event responder for the log. It keeps per-battlefield lookups for levels
    /// and nicknames, plus a buffer of log events that waits for the next flush.
    /// </summary>
    internal class BattleLogController : MonoBehaviour, IBattleEventResponder
    {
        /// <summary>
        /// Service hub used to register this component and to look up every collaborator:
        /// localizations, ability prototypes, the XML loader, the host provider, game state,
        /// message display and log responders.
        /// </summary>
        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        /// <summary>
        /// Receives the processor coroutines in sorted order whenever StackAndProcess flushes the
        /// buffer.
        /// </summary>
        [SerializeField] private QueueProcessor queue;
        private IRawLocalizationDataProvider localizations;

        private IBattleAbilitiesPrototypeDataProvider abilitiesPrototypes;
        private IXmlLoader xmlLoader;

        /// <summary>
        /// Base URL taken from the host provider on each new battlefield; FetchNicknameByUserId
        /// puts it in front of the nickname request path.
        /// </summary>
        private string hostUrl;

        /// <summary>
        /// Game id read from the battle state at startup. It goes into the nickname request and
        /// replaces the %value% and %id% placeholders in the enter and end messages.
        /// </summary>
        private int battleIdForFetchingNicknames;

        private IMainHostNameProvider hostProvider;

        /// <summary>
        /// Nickname cache filled from the server participant list. It is cleared on each new
        /// battlefield, and TryAdd keeps the first nickname stored for an id.
        /// </summary>
        private Dictionary<int, string> idToNickname;

        /// <summary>
        /// Participant model of the current battlefield. Lookups by id, fore participants and
        /// LeftForeParticipantId all come from here, so it must be set before the cases that read
        /// it.
        /// </summary>
        private IAllBattleParticipantsModel participants;

        /// <summary>
        /// Buffer of log events waiting for the next action-done or shutdown flush. It is filled in
        /// arrival order and sorted by Order only when flushed.
        /// </summary>
        private List<AbstractBattleLogEvent> logEventsStack;

        private bool isActionStarted;

        /// <summary>
        /// Used for its UserId to decide whether an event belongs to the local user in the buff,
        /// premature, notification and turn cases.
        /// </summary>
        private IBattlefieldModel battlefieldModel;

        /// <summary>
        /// Levels recorded from participant initialization and additions. When a level is missing
        /// from an event, GetMemoParticipantLevel reads it here, and an unknown id returns 0.
        /// </summary>
        private Dictionary<int, byte> idToLevel;

        #region MONOBEHAVIOUR

        /// <summary>
        /// Registering in Awake lets other components find this responder before any Start runs.
        /// Unity calls every Awake before Start, so the lookups in Start can expect their providers
        /// to be registered.
        /// </summary>
        private void Awake()
        {
            convergence.Register(this);
        }

        /// <summary>
        /// The null-conditional lets teardown go on when the serialized hub reference was never
        /// assigned.
        /// </summary>
        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        #endregion

        #region CONVERGENCE

        /// <summary>
        /// Resolves collaborators and creates the three collections. Any battle event handled
        /// before this runs would find these fields null.
        /// </summary>
        private void Start()
        {
            abilitiesPrototypes = convergence.Ask<IBattleAbilitiesPrototypeDataProvider>();
            localizations = convergence.Ask<IRawLocalizationDataProvider>();
            xmlLoader = convergence.Ask<IXmlLoader>();
            hostProvider = convergence.Ask<IMainHostNameProvider>();
            idToNickname = new Dictionary<int, string>();
            idToLevel = new Dictionary<int, byte>();
            logEventsStack = new List<AbstractBattleLogEvent>();
        }

        #endregion

        /// <summary>
        /// Records the level of every participant once the model reports it is initialized; a later
        /// entry for the same id overwrites an earlier one.
        /// </summary>
        private void HandleParticipantsInitialize()
        {
            participants.GetAllParticipants()
                .ForEach(participant => idToLevel[participant.UserId] = participant.Level);
        }

        /// <summary>
        /// Keeps the level table current when a participant joins mid-battle.
        /// </summary>
        private void HandleParticipantAdded(IOneBattleParticipantModel participant)
        {
            idToLevel[participant.UserId] = participant.Level;
        }

        /// <summary>
        /// Maps each battle event type to a log event. Cases that log nothing either break early
        /// or, for the new-battlefield event, only reset state. The cases that read participants,
        /// battlefieldModel or hostUrl rely on a BattleEventNewBattlefield having been handled
        /// first, because those fields are only set there.
        /// </summary>
        public void RespondToBattleEvent(AbstractBattleEvent abstractEvent)
        {
            switch (abstractEvent)
            {
                case BattleEventBattleStartup _:
                {
                    var typedEvent = new BattleLogEventBattleStartup();
                    // The game id is captured now, but ProcessBattleStartup reads the field only
                    // when the queue runs its iterator. Calling a coroutine method only creates
                    // the iterator; its body does not run yet.
                    var battleState = convergence.Ask<IBattleGameStateDataProvider>().GetStateData();
                    battleIdForFetchingNicknames = battleState.GameId;
                    typedEvent.Processor = ProcessBattleStartup(typedEvent);
                    StackAndProcess(typedEvent);
                }
                    break;
                // Starts a new battlefield: stores the models, subscribes to participant changes
                // and clears the per-battle level and nickname tables. It creates no log event.
                case BattleEventNewBattlefield typedEvent:
                    participants = typedEvent.ParticipantsModel;
                    // Removing each handler before adding it keeps one subscription even when the
                    // same model arrives again, so levels are not recorded twice per notification.
                    participants.OnParticipantsInitialize -= HandleParticipantsInitialize;
                    participants.OnParticipantsInitialize += HandleParticipantsInitialize;
                    participants.OnParticipantAdded -= HandleParticipantAdded;
                    participants.OnParticipantAdded += HandleParticipantAdded;
                    idToLevel.Clear();
                    idToNickname.Clear();
                    hostUrl = hostProvider.GetMainHostUrl();
                    battlefieldModel = typedEvent.BattlefieldModel;
                    break;
                case BattleEventBattleShutdown _:
                {
                    var typedEvent = new BattleLogEventBattleShutdown();
                    typedEvent.Processor = ProcessBattleShutdown(typedEvent);
                    StackAndProcess(typedEvent);
                }
                    break;
                case BattleEventSuperGame _:
                {
                    var typedEvent = new BattleLogEventSuperGame();
                    typedEvent.Processor = ProcessSuperGame(typedEvent);
                    StackAndProcess(typedEvent);
                }
                    break;
                // Logs only when both fore participants exist and are different users. The right
                // fore participant is reported as the new opponent, with its current health and
                // level.
                case BattleEventOpponentChange _:
                {
                    var rightForeParticipant = participants.GetRightForeParticipant();
                    var leftForeParticipant = participants.GetLeftForeParticipant();
                    if (leftForeParticipant != null && rightForeParticipant != null &&
                        rightForeParticipant.UserId != leftForeParticipant.UserId)
                    {
                        var typedEvent = new BattleLogEventOpponentChange
                        {
                            UserId = rightForeParticipant.UserId,
                            Level = rightForeParticipant.Level,
                            Nickname = rightForeParticipant.Nickname,
                            CurrentHealthPoints = rightForeParticipant.CurrentHealthPoints
                        };
                        typedEvent.Processor = ProcessOpponentChange(typedEvent);
                        StackAndProcess(typedEvent);
                    }
                }
                    break;
                case BattleEventBuffAdded typedEvent:
                {
                    var data = typedEvent.Data;
                    var buffData = data.BuffData;
                    // Skips buffs that have no overtime effect unless they are of the effect type.
                    // For example, OvertimeEffectId 0 with a non-effect type is dropped here,
                    // while OvertimeEffectId 0 with the effect type goes on to the Receive_
                    // template.
                    if (buffData.OvertimeEffectId == 0 && buffData.Type != AbilityTypes.ATEffect)
                    {
                        break;
                    }

                    // Prototypes flagged with DontLog equal to 1 are never logged. The prototype
                    // title becomes the %effect% text.
                    var protoEffect = abilitiesPrototypes.GetAbilityPrototypeData(buffData.ArticuleId);
                    if (protoEffect.DontLog == 1)
                    {
                        break;
                    }

                    var userId = data.UserId;
                    // Local ownership is judged against the battlefield user id here, while the
                    // spell-cast, death, disqualification and custom-message cases compare against
                    // LeftForeParticipantId.
                    var isMe = userId == battlefieldModel.UserId;

                    var myTypedEvent = new BattleLogEventBuffAdded
                    {
                        UserId = userId,
                        AbilityType = buffData.Type,
                        IsMe = isMe,
                        AbilityTitle = protoEffect.Title,
                        OvertimeEffectId = buffData.OvertimeEffectId
                    };
                    myTypedEvent.Processor = ProcessBuffAdded(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventPrematureSpellCastKostyl typedEvent:
                {
                    var data = typedEvent.SpellCastData;
                    // Only trap and permanent abilities produce a log line. This matches the two
                    // arms of the switch in ProcessPrematureSpellCast, so every other type ends
                    // here.
                    if (data.Type != AbilityTypes.ATTrap && data.Type != AbilityTypes.ATPermanent)
                    {
                        break;
                    }

                    var protoAbility = abilitiesPrototypes.GetAbilityPrototypeData(data.ArticuleId);
                    if (protoAbility.DontLog == 1)
                    {
                        break;
                    }

                    var userId = data.UserId;
                    var isMe = userId == battlefieldModel.UserId;

                    var myTypedEvent = new BattleLogEventPrematureSpellCastKostyl
                    {
                        AbilityType = data.Type,
                        UserId = userId,
                        IsMe = isMe,
                        AbilityTitle = protoAbility.Title
                    };
                    myTypedEvent.Processor = ProcessPrematureSpellCast(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventSpellCast typedEvent:
                {
                    var data = typedEvent.SpellCastData;
                    if (data.Type != AbilityTypes.ATTrap && data.Type != AbilityTypes.ATPermanent)
                    {
                        break;
                    }

                    var protoAbility = abilitiesPrototypes.GetAbilityPrototypeData(data.ArticuleId);
                    if (protoAbility.DontLog == 1)
                    {
                        break;
                    }

                    var userId = data.UserId;
                    // The participant may be unknown; the nickname then stays null and the level
                    // becomes 0, and the processor falls back to the cache or a fetch for the
                    // nickname.
                    var participant = participants.GetParticipantById(userId);
                    var isMe = userId == participants.LeftForeParticipantId;

                    var myTypedEvent = new BattleLogEventSpellCast
                    {
                        AbilityType = data.Type,
                        UserId = userId,
                        Nickname = participant?.Nickname,
                        Level = participant?.Level ?? 0,
                        IsMe = isMe,
                        AbilityTitle = protoAbility.Title
                    };
                    myTypedEvent.Processor = ProcessSpellCast(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                // Unlike BattleEventNotification, this case does not look up nicknames or levels.
                // Its processor resolves nicknames only from the cache or a fetch, and its
                // template receives no level placeholders.
                case BattleEventPrematureNotificationKostyl typedEvent:
                {
                    var data = typedEvent.NotificationData;
                    var isMe = data.UserOneId == battlefieldModel.UserId;

                    var myTypedEvent = new BattleLogEventPrematureNotificationKostyl
                    {
                        Order = data.Order,
                        NotificationType = data.Type,
                        UserOneId = data.UserOneId,
                        UserTwoId = data.UserTwoId,
                        IsMe = isMe,
                        Value = data.Value
                    };
                    myTypedEvent.Processor = ProcessPrematureNotification(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventNotification typedEvent:
                {
                    var data = typedEvent.NotificationData;

                    var userOneId = data.UserOneId;
                    var userTwoId = data.UserTwoId;
                    // Either participant lookup may return null. The nickname is then resolved
                    // later, and a level of 0 makes ProcessNotification fall back to the level
                    // table.
                    var participantOne = participants.GetParticipantById(userOneId);
                    var participantTwo = participants.GetParticipantById(userTwoId);

                    var isMe = userOneId == battlefieldModel.UserId;

                    var myTypedEvent = new BattleLogEventNotification
                    {
                        Order = data.Order,
                        NotificationType = data.Type,
                        UserOneId = data.UserOneId,
                        UserTwoId = data.UserTwoId,
                        IsMe = isMe,
                        NicknameOne = participantOne?.Nickname,
                        NicknameTwo = participantTwo?.Nickname,
                        LevelOne = participantOne?.Level ?? 0,
                        LevelTwo = participantTwo?.Level ?? 0,
                        Value = data.Value
                    };
                    myTypedEvent.Processor = ProcessNotification(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventClientDead typedEvent:
                {
                    var userId = typedEvent.UserId;
                    var participant = participants.GetParticipantById(userId);
                    var isMe = userId == participants.LeftForeParticipantId;

                    // IsOpponent picks between the opp and other templates when the dead client is
                    // not the local user.
                    var myTypedEvent = new BattleLogEventClientDead
                    {
                        UserId = userId,
                        IsMe = isMe,
                        IsOpponent = typedEvent.IsMyOpponent,
                        Nickname = participant?.Nickname,
                        Level = participant?.Level ?? 0
                    };
                    myTypedEvent.Processor = ProcessClientDead(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventBeforeClientDisqualification typedEvent:
                {
                    var userId = typedEvent.UserId;
                    var participant = participants.GetParticipantById(userId);
                    var isMe = userId == participants.LeftForeParticipantId;

                    var myTypedEvent = new BattleLogEventClientDisqualified
                    {
                        UserId = userId,
                        IsMe = isMe,
                        Nickname = participant?.Nickname,
                        Level = participant?.Level ?? 0
                    };
                    myTypedEvent.Processor = RespondToBattleClientBeforeDisqualification(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                // Uses the same filters as the buff-added case, but the raw type byte is compared
                // and cast to AbilityTypes. The nickname and level also come from the participant
                // model rather than only the caches.
                case BattleEventCustomServerLogMessage typedEvent:
                {
                    var data = typedEvent.MessageData;

                    if (data.OvertimeEffectId == 0 && data.Type != (byte)AbilityTypes.ATEffect)
                    {
                        break;
                    }

                    var protoEffect = abilitiesPrototypes.GetAbilityPrototypeData(data.ArticuleId);
                    if (protoEffect.DontLog == 1)
                    {
                        break;
                    }

                    var userId = data.UserId;
                    var participant = participants.GetParticipantById(userId);
                    var isMe = userId == participants.LeftForeParticipantId;

                    var myTypedEvent = new BattleLogEventCustomAbilityLogMessage
                    {
                        UserId = userId,
                        AbilityType = (AbilityTypes)data.Type,
                        OvertimeEffectId = data.OvertimeEffectId,
                        Nickname = participant?.Nickname,
                        Level = participant?.Level ?? 0,
                        IsMe = isMe,
                        AbilityTitle = protoEffect.Title
                    };
                    myTypedEvent.Processor = ProcessCustomAbilityLogMessage(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventTurnChangeKostyl typedEvent:
                {
                    var notificationData = typedEvent.NotificationData;
                    // Whose turn it is comes from UserOneId of the notification, compared with the
                    // battlefield user id.
                    var isMyTurn = notificationData.UserOneId == battlefieldModel.UserId;
                    var userOneId = notificationData.UserOneId;
                    var participant = participants.GetParticipantById(userOneId);
                    var myTypedEvent = new BattleLogEventTurnChangeKostyl
                    {
                        Order = notificationData.Order,
                        IsMyTurn = isMyTurn,
                        UserId = userOneId,
                        Nickname = participant?.Nickname,
                        Level = participant?.Level ?? 0
                    };
                    myTypedEvent.Processor = ProcessTurnChangeKostyl(myTypedEvent);
                    StackAndProcess(myTypedEvent);
                }
                    break;
                case BattleEventActionDone _:
                {
                    // Carries no processor. Adding it to the buffer only triggers the flush of
                    // everything stacked since the previous flush.
                    var typedEvent = new BattleLogEventActionDone();
                    StackAndProcess(typedEvent);
                }
                    break;
            }
        }

        /// <summary>
        /// Returns the stored level, or 0 when the id was never recorded, because TryGetValue
        /// leaves the out value at its default.
        /// </summary>
        private byte GetMemoParticipantLevel(int userId)
        {
            idToLevel.TryGetValue(userId, out var level);
            return level;
        }

        /// <summary>
        /// Every event is buffered. The action-done and shutdown events cause a flush, so log lines
        /// for one action are emitted together in Order rather than in arrival order.
        /// </summary>
        private void StackAndProcess(AbstractBattleLogEvent abstractEvent)
        {
            logEventsStack.Add(abstractEvent);
            switch (abstractEvent)
            {
                case BattleLogEventBattleShutdown _:
                case BattleLogEventActionDone _:
                    // When no buffered event has a processor, nothing is enqueued and the buffer
                    // is left as it is.
                    if (logEventsStack.Count(@event => @event.Processor != null) != 0)
                    {
                        // List.Sort is not a stable sort, so events that share an Order value have
                        // no guaranteed relative position after sorting.
                        logEventsStack.Sort((x, y) => x.Order < y.Order ? -1 : x.Order > y.Order ? 1 : 0);
                        // Events without a processor, such as the action-done marker, are skipped.
                        // Each remaining processor is enqueued once.
                        foreach(var stackEvent in logEventsStack.Where(stackEvent => stackEvent.Processor != null))
                        {
                            queue.Enqueue(stackEvent.Processor);
                        }
                        // Clearing after enqueueing makes each event part of exactly one flush.
                        logEventsStack.Clear();
                    }
                    break;
            }
        }

        /// <summary>
        /// Coroutine that gives a nickname to the callback. A cache hit answers right away.
        /// Otherwise the whole participant list for the current battle is fetched once, cached, and
        /// the requested id is looked up. Both failure paths report the fallback string, so the
        /// callback is invoked on every path.
        /// </summary>
        private IEnumerator FetchNicknameByUserId(int userId, System.Action<string> nicknameCallback)
        {
            if (idToNickname.TryGetValue(userId, out var nickname))
            {
                nicknameCallback?.Invoke(nickname);
                yield break;
            }

            var isLoading = true;
            // The request depends on hostUrl and battleIdForFetchingNicknames, so it needs a prior
            // new-battlefield event and startup event.
            xmlLoader.FetchAsync($"{hostUrl}xml/usrs_cmbt.php?cmbt_id={battleIdForFetchingNicknames}&v=2",
                xDocument =>
                {
                    // A missing root element leaves the cache unchanged, and the lookup below then
                    // yields the fallback string.
                    xDocument.Root?.Elements("participant").ToList().ForEach(xParticipant =>
                    {
                        // An id that cannot be parsed becomes 0, and that participant is cached
                        // under id 0.
                        int.TryParse(xParticipant.Attribute("id")?.Value, out var participantId);
                        var xNickname = xParticipant.Element("nick");
                        var participantNickname = xNickname?.Value;
                        // TryAdd keeps any nickname already cached for the id instead of
                        // overwriting it.
                        idToNickname.TryAdd(participantId, participantNickname);
                    });
                    idToNickname.TryGetValue(userId, out nickname);
                    // Ids that the server list does not contain get the fallback string. That
                    // value is passed to the callback but not stored in the cache, so a later
                    // request for the same id fetches again.
                    if (nickname == null) nickname = "NICK_NOT_FOUND";
                    isLoading = false;
                    nicknameCallback?.Invoke(nickname);
                }, error =>
                {
                    // A failed request shows the connection error to the user and still lets the
                    // caller continue, with the fallback nickname.
                    convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                    isLoading = false;
                    nicknameCallback?.Invoke("NICK_NOT_FOUND");
                }, false);

            // Waits frame by frame until one of the callbacks clears the flag. If the loader calls
            // back synchronously, the loop does not run at all.
            while (isLoading)
            {
                yield return null;
            }
        }
        
        /// <summary>
        /// Cache-only lookup that returns null on a miss and never triggers a fetch.
        /// </summary>
        private string GetNicknameFromCache(int userId)
        {
            idToNickname.TryGetValue(userId, out var nickname);
            return nickname;
        }

        /// <summary>
        /// Builds the turn line from the me or opp template. The nickname comes from the event,
        /// then the cache, then a fetch, and the level is taken from the event as it is.
        /// </summary>
        private IEnumerator ProcessTurnChangeKostyl(BattleLogEventTurnChangeKostyl typedEvent)
        {
            var nickname = typedEvent.Nickname ?? GetNicknameFromCache(typedEvent.UserId);
            var level = typedEvent.Level;
            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(typedEvent.UserId, nick => { nickname = nick; });
            }

            // A missing template yields null, and then no message is dispatched.
            var message = localizations.GetLocalizedStringOrNull("BattleLog.KostylWhoseTurn_" +
                                                                 (typedEvent.IsMyTurn ? "me" : "opp"));
            if (message != null)
            {
                message = message.Replace("%username%", nickname ?? "USER")
                    .Replace("%level%", level.ToString());
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Tells every new-battle responder that a battle began, then logs the enter message with
        /// the game id. GetLocalizedString is used here instead of the null-returning variant.
        /// </summary>
        private IEnumerator ProcessBattleStartup(BattleLogEventBattleStartup typedEvent)
        {
            convergence.AskAll<IBattleLogNewBattleResponder>().ForEach(responder =>
                responder.RespondToBattleLogNewBattle());

            var message = localizations.GetLocalizedString("BattleLog.Enter")
                .Replace("%value%", battleIdForFetchingNicknames.ToString());

            AddColorAndDispatchMessage(message);
            yield break;
        }

        /// <summary>
        /// Logs the end message with the game id substituted for %id%, if the template exists.
        /// </summary>
        private IEnumerator ProcessBattleShutdown(BattleLogEventBattleShutdown typedEvent)
        {
            var message = localizations.GetLocalizedStringOrNull("BattleLog.End");
            if (message != null)
            {
                message = message.Replace("%id%", battleIdForFetchingNicknames.ToString());
                AddColorAndDispatchMessage(message);
            }

            yield break;
        }

        /// <summary>
        /// Logs the super-game template as it stands, without placeholders, when it exists.
        /// </summary>
        private IEnumerator ProcessSuperGame(BattleLogEventSuperGame typedEvent)
        {
            var message = localizations.GetLocalizedStringOrNull("BattleLog.SuperGame");
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }

            yield break;
        }

        /// <summary>
        /// Announces the new fore opponent with nickname, health and level. The event nickname is
        /// used first, then the cache, then a fetch.
        /// </summary>
        private IEnumerator ProcessOpponentChange(BattleLogEventOpponentChange typedEvent)
        {
            var nickname = typedEvent.Nickname ?? GetNicknameFromCache(typedEvent.UserId);
            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(typedEvent.UserId,nick => { nickname = nick; });
            }

            var message = localizations.GetLocalizedString("BattleLog.NewForeOpponent")
                .Replace("%nick%", nickname)
                .Replace("%hp%", typedEvent.CurrentHealthPoints.ToString())
                .Replace("%level%", typedEvent.Level.ToString());

            AddColorAndDispatchMessage(message);
        }

        /// <summary>
        /// Builds the buff line. The nickname is taken from the cache or a fetch only, and the
        /// level comes from the level table.
        /// </summary>
        private IEnumerator ProcessBuffAdded(BattleLogEventBuffAdded typedEvent)
        {
            var userId = typedEvent.UserId;
            var abilityTitle = typedEvent.AbilityTitle;
            var nickname = GetNicknameFromCache(typedEvent.UserId);
            var isMe = typedEvent.IsMe;

            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(userId,nick => { nickname = nick; });
            }

            // Template choice: a positive OvertimeEffectId uses Effect_; 0 with the effect type
            // uses Receive_; anything else gives null. For example, id 7 for the local user picks
            // BattleLog.Effect_me. A level of 0 from the table prints "?" and a level of 12 prints
            // "12".
            var message =
                (typedEvent.OvertimeEffectId > 0
                    ? localizations.GetLocalizedStringOrNull("BattleLog.Effect_" + (isMe ? "me" : "opp"))
                    : typedEvent.OvertimeEffectId switch
                    {
                        0 when typedEvent.AbilityType == AbilityTypes.ATEffect => localizations
                            .GetLocalizedStringOrNull("BattleLog.Receive_" + (isMe ? "me" : "opp")),

                        _ => null
                    })?.Replace("%username%", nickname ?? "USERNAME")
                    .Replace("%effect%", abilityTitle ?? "TITLE")
                    .Replace("%level%", GetMemoParticipantLevel(userId) is var level && level != 0
                        ? level.ToString()
                        : "?");
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Same template choice as ProcessBuffAdded, but the nickname may come from the event. The
        /// level is the event level as it is, so an unknown participant prints 0 instead of "?".
        /// </summary>
        private IEnumerator ProcessCustomAbilityLogMessage(BattleLogEventCustomAbilityLogMessage typedEvent)
        {
            var userId = typedEvent.UserId;
            var nickname = typedEvent.Nickname ?? GetNicknameFromCache(typedEvent.UserId);
            var level = typedEvent.Level;
            var isMe = typedEvent.IsMe;
            var abilityTitle = typedEvent.AbilityTitle;

            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(userId,nick => { nickname = nick; });
            }


            var message =
                (typedEvent.OvertimeEffectId > 0
                    ? localizations.GetLocalizedStringOrNull("BattleLog.Effect_" + (isMe ? "me" : "opp"))
                    : typedEvent.OvertimeEffectId switch
                    {
                        0 when typedEvent.AbilityType == AbilityTypes.ATEffect => localizations
                            .GetLocalizedStringOrNull("BattleLog.Receive_" + (isMe ? "me" : "opp")),

                        _ => null
                    })?.Replace("%username%", nickname ?? "USERNAME")
                    .Replace("%effect%", abilityTitle ?? "TITLE")
                    .Replace("%level%", level.ToString());
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Trap abilities use the Apply_ template and permanent ones use Use_. Only %username% and
        /// %effect% are filled, because this event carries no level.
        /// </summary>
        private IEnumerator ProcessPrematureSpellCast(BattleLogEventPrematureSpellCastKostyl typedEvent)
        {
            var userId = typedEvent.UserId;
            var nickname = GetNicknameFromCache(userId);
            var abilityTitle = typedEvent.AbilityTitle;
            var isMe = typedEvent.IsMe;

            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(userId, nick => nickname = nick);
            }

            var message = typedEvent.AbilityType switch
            {
                AbilityTypes.ATTrap =>
                    localizations.GetLocalizedStringOrNull("BattleLog.Apply_" + (isMe ? "me" : "opp"))
                        ?.Replace("%username%", nickname ?? "USER")
                        .Replace("%effect%", abilityTitle ?? "TITLE"),

                AbilityTypes.ATPermanent =>
                    localizations.GetLocalizedStringOrNull("BattleLog.Use_" + (isMe ? "me" : "opp"))
                        ?.Replace("%username%", nickname ?? "USER")
                        .Replace("%effect%", abilityTitle ?? "TITLE"),

                _ => null
            };

            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Same template choice as ProcessPrematureSpellCast, with %level% also filled from the
        /// event. An unknown participant therefore prints level 0.
        /// </summary>
        private IEnumerator ProcessSpellCast(BattleLogEventSpellCast typedEvent)
        {
            var userId = typedEvent.UserId;
            var nickname = typedEvent.Nickname ?? GetNicknameFromCache(userId);
            var level = typedEvent.Level;
            var isMe = typedEvent.IsMe;
            var abilityTitle = typedEvent.AbilityTitle;

            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(userId, nick => nickname = nick);
            }

            var message = typedEvent.AbilityType switch
            {
                AbilityTypes.ATTrap =>
                    localizations.GetLocalizedStringOrNull("BattleLog.Apply_" + (isMe ? "me" : "opp"))
                        ?.Replace("%username%", nickname ?? "USER")
                        .Replace("%effect%", abilityTitle ?? "TITLE")
                        .Replace("%level%", level.ToString()),

                AbilityTypes.ATPermanent =>
                    localizations.GetLocalizedStringOrNull("BattleLog.Use_" + (isMe ? "me" : "opp"))
                        ?.Replace("%username%", nickname ?? "USER")
                        .Replace("%effect%", abilityTitle ?? "TITLE")
                        .Replace("%level%", level.ToString()),

                _ => null
            };

            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Resolves the two nicknames from the cache or a fetch, one after the other, before
        /// building the notification line.
        /// </summary>
        private IEnumerator ProcessPrematureNotification(BattleLogEventPrematureNotificationKostyl typedEvent)
        {
            var userOneId = typedEvent.UserOneId;
            var userTwoId = typedEvent.UserTwoId;
            var nicknameOne = GetNicknameFromCache(userOneId);
            var nicknameTwo = GetNicknameFromCache(userTwoId);
            // The numeric notification type becomes part of the template key. For example, type 5
            // for the local user gives BattleLog.Notification_5_me.
            var type = (byte)typedEvent.NotificationType;
            var value = typedEvent.Value;
            var isMe = typedEvent.IsMe;

            if (string.IsNullOrEmpty(nicknameOne))
            {
                yield return FetchNicknameByUserId(userOneId,nick => { nicknameOne = nick; });
            }

            if (string.IsNullOrEmpty(nicknameTwo))
            {
                yield return FetchNicknameByUserId(userTwoId,nick => { nicknameTwo = nick; });
            }

            // %value% is printed as an absolute value, so -3 and 3 both read "3".
            var message =
                localizations.GetLocalizedStringOrNull($"BattleLog.Notification_{type}_{(isMe ? "me" : "opp")}")
                    ?.Replace("%username_1%", nicknameOne ?? "USER1")
                    .Replace("%username_2%", nicknameTwo ?? "USER2")
                    .Replace("%value%", Mathf.Abs(value).ToString());
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Fills two nicknames and two levels for a notification. Each nickname comes from the
        /// event, then the cache, then a fetch. Each level comes from the event, or from the table
        /// when the event value is 0.
        /// </summary>
        private IEnumerator ProcessNotification(BattleLogEventNotification typedEvent)
        {
            var userOneId = typedEvent.UserOneId;
            var userTwoId = typedEvent.UserTwoId;
            var nicknameOne = typedEvent.NicknameOne ?? GetNicknameFromCache(userOneId);
            var nicknameTwo = typedEvent.NicknameTwo ?? GetNicknameFromCache(userTwoId);
            // An event level of 0 falls back to the level table. If the id is missing there too,
            // the text is still "0".
            var levelOne = (typedEvent.LevelOne != 0 ? typedEvent.LevelOne : GetMemoParticipantLevel(userOneId)).ToString();
            var levelTwo = (typedEvent.LevelTwo != 0 ? typedEvent.LevelTwo : GetMemoParticipantLevel(userTwoId)).ToString();
            var type = (byte)typedEvent.NotificationType;
            var value = typedEvent.Value;
            var isMe = typedEvent.IsMe;

            // This notification type has its value raised by one before display. For example, a
            // value of 2 is shown as "3".
            if (typedEvent.NotificationType == InstantNotificationTypes.INTTeamSquareColoredChangeKostyl)
            {
                value++;
            }

            if (string.IsNullOrEmpty(nicknameOne))
            {
                yield return FetchNicknameByUserId(userOneId,nick => { nicknameOne = nick; });
            }

            if (string.IsNullOrEmpty(nicknameTwo))
            {
                yield return FetchNicknameByUserId(userTwoId,nick => { nicknameTwo = nick; });
            }

            // The key is built like the premature variant, with two extra level placeholders
            // filled from the strings computed above.
            var message =
                localizations.GetLocalizedStringOrNull($"BattleLog.Notification_{type}_{(isMe ? "me" : "opp")}")
                    ?.Replace("%username_1%", nicknameOne ?? "USER1")
                    .Replace("%username_2%", nicknameTwo ?? "USER2")
                    .Replace("%value%", Mathf.Abs(value).ToString())
                    .Replace("%level_1%", levelOne ?? "?")
                    .Replace("%level_2%", levelTwo ?? "?");
 
                    
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Chooses the me, opp or other death template. The nickname comes from the event, then the
        /// cache, then a fetch, and the level from the event.
        /// </summary>
        private IEnumerator ProcessClientDead(BattleLogEventClientDead typedEvent)
        {
            var isMe = typedEvent.IsMe;
            var nickname = typedEvent.Nickname ?? GetNicknameFromCache(typedEvent.UserId);
            var level = typedEvent.Level;
            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(typedEvent.UserId,nick => { nickname = nick; });
            }

            var message = localizations
                .GetLocalizedStringOrNull(
                    "BattleLog.ClientDead_" + (isMe ? "me" : typedEvent.IsOpponent ? "opp" : "other"))
                ?.Replace("%username%", nickname ?? "USER")
                .Replace("%level%", level.ToString());
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// Builds the disqualification line from the me or opp template. The nickname comes from
        /// the event, then the cache, then a fetch.
        /// </summary>
        private IEnumerator RespondToBattleClientBeforeDisqualification(
            BattleLogEventClientDisqualified typedEvent)
        {
            var isMe = typedEvent.IsMe;
            var nickname = typedEvent.Nickname ?? GetNicknameFromCache(typedEvent.UserId);
            var level = typedEvent.Level;
            if (string.IsNullOrEmpty(nickname))
            {
                yield return FetchNicknameByUserId(typedEvent.UserId,nick => { nickname = nick; });
            }

            var message = localizations.GetLocalizedStringOrNull(
                    "BattleLog.ClientDisqualified_" + (isMe ? "me" : "opp"))
                ?.Replace("%username%", nickname ?? "USER")
                .Replace("%level%", level.ToString());
            if (message != null)
            {
                AddColorAndDispatchMessage(message);
            }
        }

        /// <summary>
        /// The last step for every log line. It swaps each color token for its localized value,
        /// then sends the finished text to every add-message responder found at call time.
        /// </summary>
        private void AddColorAndDispatchMessage(string message)
        {
            // The lazy pattern makes two tokens on one line match separately. For example,
            // "%color_red%Hit%color_end%" looks up BattleLog.Color_red and BattleLog.Color_end.
            var coloredMessage = Regex.Replace(message, @"%color_(.*?)%", match =>
            {
                return localizations.GetLocalizedString($"BattleLog.Color_{match.Groups[1]}");
            });
            message = coloredMessage;
            var responders =
                convergence.AskAll<IBattleLogAddMessageResponder>();
            responders.ForEach(
                responder => responder.RespondToBattleLogAddMessage(message));
        }
    }
}
