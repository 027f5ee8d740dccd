/*
 * Turns battle events into floating text messages shown over the battlefield. RespondToBattleEvent
 * wraps each relevant event in a floats event whose Processor is a deferred coroutine and adds it
 * to floatsEventsStack, but only a new battlefield or an action-done event triggers Process.
 * Process filters, merges and orders the stacked notifications, assigns separators, then hands
 * each remaining Processor to the queue followed by one MakeFloat call. When the queue runs them,
 * each processor appends localized text to the shared stringBuilder, and MakeFloat turns the
 * accumulated text into one BattleFloat and empties the builder. Start must run before events
 * arrive, since it creates the stack, the builder and the lookup lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions;
using Prividex.Code.Modules.Battle.Battlefield.Floats.Events;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Floats
{
    /// <summary>
    /// Keeps the pending floats events between trigger events; bindings and the two models are
    /// replaced on every new battlefield event, so floats go to the latest battlefield.
    /// </summary>
    internal class BattleFloatsController : MonoBehaviour, IBattleEventResponder
    {
        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;
        [SerializeField]
        private QueueProcessor queue;
        [SerializeField]
        private BattleFloat floatPrefab;
        private IRawLocalizationDataProvider localizations;
        /// <summary>
        /// Events gathered since the last Process run; despite its name it is used as a list and
        /// sorted by Order before anything is queued.
        /// </summary>
        private List<AbstractBattleFloatsEvent> floatsEventsStack;
        private bool isActionStarted;
        private ITweener tweener;
        private BattleFloatsBindings bindings;
        /// <summary>
        /// One-second pause yielded after every shown float, created once in Start and reused.
        /// </summary>
        private WaitForSeconds waitAfterFloat;
        /// <summary>
        /// Keys are the notification types whose repeated entries Process folds into one; each
        /// key's list contains the key itself, which is the test Process makes.
        /// </summary>
        private Dictionary<InstantNotificationTypes, List<InstantNotificationTypes>> collapsableNotificationsTypesMap;
        /// <summary>
        /// Types shown with an explicit sign; consecutive entries of these types for the same side
        /// are joined with chipsCollectionSeparator.
        /// </summary>
        private List<InstantNotificationTypes> chipsCollectionNotificationTypes;
        /// <summary>
        /// Types that add no text when their value is zero.
        /// </summary>
        private List<InstantNotificationTypes> nonZeroNotificationTypes;
        /// <summary>
        /// Shared buffer that processors fill and the next MakeFloat empties.
        /// </summary>
        private StringBuilder stringBuilder;
        /// <summary>
        /// Null until OnLocalizationsReady runs; StringBuilder.Append adds nothing for a null
        /// string, so earlier messages get no separator.
        /// </summary>
        private string regularSeparator;
        private string chipsCollectionSeparator;
        /// <summary>
        /// Start of a colour token written as %color_name% inside localized text; MakeFloat swaps
        /// each token for a localized colour string.
        /// </summary>
        private const string COLOR_PREFIX = "%color_";
        private IBattlefieldModel battlefieldModel;
        private IAllBattleParticipantsModel participants;

        private void Awake()
        {
            // Awake runs before Start, so the registration is in place when Start asks convergence
            // for services.
            convergence.Register(this);
        }
        
        private void OnDestroy()
        {
            // The null-conditional call skips unregistering when no convergence is assigned.
            convergence?.Unregister(this);
        }
        
        private void Start ()
        {
            stringBuilder = new StringBuilder();
            waitAfterFloat = new WaitForSeconds(1f);
            floatsEventsStack = new List<AbstractBattleFloatsEvent>();
            tweener = convergence.Ask<ITweener>();

            // The OppDamaged and FieldHpDecreased lists name each other, but the merge loop in
            // Process joins only entries of exactly the same type and side.
            collapsableNotificationsTypesMap = new Dictionary
            <InstantNotificationTypes, List<InstantNotificationTypes>>
            {
                {InstantNotificationTypes.FieldKineticManaChange, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldKineticManaChange}},
                {InstantNotificationTypes.FieldThermalManaChange, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldThermalManaChange}},
                {InstantNotificationTypes.FieldHiggsManaChange, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldHiggsManaChange}},
                {InstantNotificationTypes.FieExperienceChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.FieExperienceChanged}},
                {InstantNotificationTypes.OppExperienceChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.OppExperienceChanged}},
                {InstantNotificationTypes.FieGenoTokensCountChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.FieGenoTokensCountChanged}},
                {InstantNotificationTypes.OppGenoTokensCountChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.OppGenoTokensCountChanged}},
                {InstantNotificationTypes.FieLevelChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.FieLevelChanged}},
                {InstantNotificationTypes.OppLevelChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.OppLevelChanged}},
                {InstantNotificationTypes.MonsterInfoChipsCollectionIncreased, new List<InstantNotificationTypes>{InstantNotificationTypes.MonsterInfoChipsCollectionIncreased}},
                {InstantNotificationTypes.OppDamaged, new List<InstantNotificationTypes>{InstantNotificationTypes.OppDamaged, InstantNotificationTypes.FieldHpDecreased}},
                {InstantNotificationTypes.FieldHpDecreased, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldHpDecreased, InstantNotificationTypes.OppDamaged}},
                {InstantNotificationTypes.FieldHpIncreased, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldHpIncreased}},
                {InstantNotificationTypes.FieldHpChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldHpChanged}},
                {InstantNotificationTypes.FieldManaChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.FieldManaChanged}},
                {InstantNotificationTypes.OppManaChanged, new List<InstantNotificationTypes>{InstantNotificationTypes.OppManaChanged}}
            };
            chipsCollectionNotificationTypes = new List<InstantNotificationTypes>
            {
                InstantNotificationTypes.FieldKineticManaChange,
                InstantNotificationTypes.FieldThermalManaChange,
                InstantNotificationTypes.FieldHiggsManaChange,
                InstantNotificationTypes.FieExperienceChanged,
                InstantNotificationTypes.OppExperienceChanged,
                InstantNotificationTypes.FieGenoTokensCountChanged,
                InstantNotificationTypes.OppGenoTokensCountChanged,
                InstantNotificationTypes.FieLevelChanged,
                InstantNotificationTypes.OppLevelChanged
            };
            nonZeroNotificationTypes = new List<InstantNotificationTypes>
            {
                InstantNotificationTypes.OppDamaged,
                InstantNotificationTypes.FieldHpDecreased,
                InstantNotificationTypes.FieldHpIncreased,
                InstantNotificationTypes.FieldHpChanged,
                InstantNotificationTypes.FieldKineticManaChange,
                InstantNotificationTypes.FieldThermalManaChange,
                InstantNotificationTypes.FieldHiggsManaChange,
                InstantNotificationTypes.FieExperienceChanged,
                InstantNotificationTypes.OppExperienceChanged,
                InstantNotificationTypes.FieGenoTokensCountChanged,
                InstantNotificationTypes.OppGenoTokensCountChanged,
                InstantNotificationTypes.FieLevelChanged,
                InstantNotificationTypes.OppLevelChanged
            };

            // A provider that is already ready sets the separators at once; otherwise they stay
            // null until OnReady fires.
            localizations = convergence.Ask<IRawLocalizationDataProvider>();
            if (localizations.IsReady)
                OnLocalizationsReady();
            else
                localizations.OnReady += OnLocalizationsReady;
        }
        
        /// <summary>
        /// Dispatches on the event's runtime type; event types without a case are ignored.
        /// </summary>
        public void RespondToBattleEvent(AbstractBattleEvent battleEvent)
        {
            switch (battleEvent)
            {
                case BattleEventNewBattlefield newBattlefieldEvent:
                    // The bindings give MakeFloat its container, and the models are used for the
                    // "me" and participant checks below.
                    GameObject go = newBattlefieldEvent.GameObject;
                    bindings = go.GetComponent<BattleFloatsBindings>();
                    battlefieldModel = newBattlefieldEvent.BattlefieldModel;
                    participants = newBattlefieldEvent.ParticipantsModel;

                    // This event has no Processor; it only triggers Process so anything stacked
                    // before the new battlefield is flushed.
                    BattleFloatsEventNewBattlefield newBattlefield = new BattleFloatsEventNewBattlefield();
                    StackAndProcess(newBattlefield);
                    break;
                case BattleEventBattleShutdown _:
                    floatsEventsStack.Clear();
                    queue.StopQueueProcessor();
                    queue.Clear();
                    break;
                
                case BattleEventTurnChangeKostyl turnChangeKostyl:
                    // Turn changes bypass the stack and Process: a separate builder holding one
                    // localized line is queued directly, so it appears as its own float, with the
                    // key suffix chosen by whether the first user is the local one.
                    InstantNotificationData notificationData = turnChangeKostyl.NotificationData;
                    bool isMe = notificationData.UserOneId == battlefieldModel.UserId;
                    var messageKostyl = new StringBuilder(localizations.GetLocalizedString($"BattleFloats.KostylWhoseTurn_{(isMe ? "me" : "opp")}"));
                    queue.Enqueue(MakeFloat(messageKostyl));
                    break;
                
                case BattleEventOpponentChange opponentChange:
                    // An opponent id of 0 produces no float.
                    if (opponentChange.NewOpponentId != 0)
                    {
                        BattleFloatsEventOpponentChange beOpponentChange = new BattleFloatsEventOpponentChange();
                        beOpponentChange.Processor = ProcessOpponentChange(beOpponentChange);
                        StackAndProcess(beOpponentChange);
                    }
                    break;
                    
                case BattleEventNotification battleEventNotification:
                    InstantNotificationData data = battleEventNotification.NotificationData;
                    // Outside tutorial battles the three field mana change notifications are
                    // dropped here; those types are still produced by the participant mana change
                    // case below, which has no tutorial check.
                    if (!battlefieldModel.IsTutorialBattle && 
                        (data.Type == InstantNotificationTypes.FieldKineticManaChange || 
                         data.Type == InstantNotificationTypes.FieldThermalManaChange || 
                         data.Type == InstantNotificationTypes.FieldHiggsManaChange))
                        return;
                    bool isMe2 = data.UserOneId == battlefieldModel.UserId;
                    BattleFloatsEventNotification beNotification = new BattleFloatsEventNotification
                    { Order = data.Order, NotificationType = data.Type, IsMe = isMe2, Value = data.Value };
                    // Calling an iterator method only creates the enumerator, so Value and
                    // Separator are read when the queue runs it, after Process may have changed
                    // them.
                    beNotification.Processor = ProcessNotification(beNotification);
                    StackAndProcess(beNotification);
                    break;
                
                case BattleEventActionDoneKostyl _:
                    // Like the new battlefield event, this has no Processor and only triggers
                    // Process.
                    BattleFloatsEventActionDoneKostyl beActionDoneKostyl = new BattleFloatsEventActionDoneKostyl();
                    StackAndProcess(beActionDoneKostyl);
                    break;

                case BattleEventParticipantManaChangeKostyl beManaChangedKostyl:
                    // Only the local user's changes and those of the participant in
                    // RightForeParticipantId are shown; any other mana kind maps to Unset and is
                    // skipped.
                    if (beManaChangedKostyl.UserId == battlefieldModel.UserId || beManaChangedKostyl.UserId == participants.RightForeParticipantId)
                    {
                        InstantNotificationTypes type;
                        switch (beManaChangedKostyl.ManaKind)
                        {
                            case ManaKinds.KINETIC:
                                type = InstantNotificationTypes.FieldKineticManaChange;
                                break;
                            case ManaKinds.THERMAL:
                                type = InstantNotificationTypes.FieldThermalManaChange;
                                break;
                            case ManaKinds.HIGGS:
                                type = InstantNotificationTypes.FieldHiggsManaChange;
                                break;
                            default:
                                type = InstantNotificationTypes.Unset;
                                break;
                        }
                        InstantNotificationTypes notificationType = type;
                        if (notificationType != InstantNotificationTypes.Unset)
                        {
                            // The fixed Order of 2 sets where these entries land when Process
                            // sorts by Order.
                            BattleFloatsEventNotification beNotificationMana = new BattleFloatsEventNotification
                            {
                                Order = 2,
                                IsMe = beManaChangedKostyl.UserId == battlefieldModel.UserId,
                                NotificationType = notificationType,
                                Value = beManaChangedKostyl.ChangeValue
                            };
                            beNotificationMana.Processor = ProcessNotification(beNotificationMana);
                            StackAndProcess(beNotificationMana);
                        }
                    }
                    break;

                case BattleEventTestMessage testMessage:
                    // Parameters are joined with ", " into one message when processed.
                    var beTestRewardMessage = new BattleFloatsEventTestMessage { Parameters = testMessage.Parameters };
                    beTestRewardMessage.Processor = ProcessTestMessage(beTestRewardMessage);
                    StackAndProcess(beTestRewardMessage);
                    break;
            }
        }

        /// <summary>
        /// Every event is stacked, but only the three trigger types start Process, so notifications
        /// wait on the stack until one of them arrives.
        /// </summary>
        private void StackAndProcess(AbstractBattleFloatsEvent abstractEvent)
        {
            floatsEventsStack.Add(abstractEvent);
            switch (abstractEvent)
            {
                case BattleFloatsEventNewBattlefield _:
                case BattleFloatsEventActionDoneKostyl _:
                case BattleFloatsEventActionDone _:
                    Process();
                    break;
            }
        }

        private IEnumerator ProcessNotification(BattleFloatsEventNotification floatsEvent)
        {
            // The localization key uses the enum's numeric value: a type whose byte value is 12
            // with IsMe false looks up BattleFloats.Notification_12_opp.
            var type = ((byte) floatsEvent.NotificationType).ToString();
            var value = floatsEvent.Value;
            // Ending before any text is appended means a zero value of these types leaves no trace
            // in the float.
            if (value == 0 && nonZeroNotificationTypes.Contains(floatsEvent.NotificationType)) yield break;
            bool check = chipsCollectionNotificationTypes.Contains(floatsEvent.NotificationType);
            // Chip types show a sign, so 5 gives "+5", -3 gives "-3" and 0 gives "0"; other types
            // show the magnitude, so -7 gives "7".
            var stringValue = check ? (value > 0 ? "+" : "") + value : System.Math.Abs(value).ToString();
            var isMe = floatsEvent.IsMe;
            var message = localizations.GetLocalizedStringOrNull($"BattleFloats.Notification_{type}_{(isMe ? "me" : "opp")}");
            // A missing key yields null and the notification adds no text.
            if (message != null)
            {
                message = message.Replace("%value%", stringValue);
                // Process sets Separator only for collapsable types; the rest fall back to
                // regularSeparator.
                AccumulateMessage(message, floatsEvent.Separator ?? regularSeparator);
            }
            yield break;
        }

        private IEnumerator ProcessOpponentChange(BattleFloatsEventOpponentChange floatsEvent)
        {
            var message = localizations.GetLocalizedString("BattleFloats.NewForeOpponent");
            AccumulateMessage(message, floatsEvent.Separator ?? regularSeparator);
            yield break;
        }

        private IEnumerator ProcessTestMessage(BattleFloatsEventTestMessage floatsEvent)
        {
            string message = string.Join(", ", floatsEvent.Parameters);
            AccumulateMessage(message, floatsEvent.Separator ?? regularSeparator);
            yield break;
        }

        /// <summary>
        /// The separator goes before the message, including the first message of a float.
        /// </summary>
        private void AccumulateMessage(string message, string separator)
        {
            stringBuilder.Append(separator).Append(message);
        }

        private IEnumerator MakeFloat(StringBuilder stringBuilderInner)
        {
            // An empty builder shows no float and skips the one-second wait.
            if (stringBuilderInner.Length == 0) yield break;
            var text = stringBuilderInner.ToString();
            // The lazy group stops at the first % after the prefix, so "%color_red%" becomes the
            // localized string for BattleFloats.Color_red.
            text = Regex.Replace(text, $"{COLOR_PREFIX}(.*?)%", match => localizations.GetLocalizedString($"BattleFloats.Color_{match.Groups[1]}"));
            // Passing false keeps the prefab's local layout under the container of the current
            // bindings.
            BattleFloat instance = Instantiate(floatPrefab, bindings.FloatsContainer, false);
            instance.Show(text, tweener);
            // For Process this is the shared builder, so clearing it starts the next batch empty.
            stringBuilderInner.Clear();
            // Queued items after this float wait one second.
            yield return waitAfterFloat;
        }

        private void OnLocalizationsReady()
        {
            // Unsubscribing also runs when Start calls this directly; removing a handler that was
            // never added does nothing.
            localizations.OnReady -= OnLocalizationsReady;
            regularSeparator = localizations.GetLocalizedString("BattleFloats.RegularSeparator");
            // The chip separator is a literal space rather than a localized string.
            chipsCollectionSeparator = " ";
        }

        private void Process()
        {
            // With no Processor on the stack nothing is queued and the stack is left as it is.
            if (floatsEventsStack.Count(@event => @event.Processor != null) == 0) return;
            // If the opponent's mana-changed notification is present, the local side's
            // HP-decreased and opp-damaged notifications are discarded; the next block mirrors
            // this for the opponent's side.
            if (floatsEventsStack.Exists(@event =>
                @event is BattleFloatsEventNotification notification &&
                notification.NotificationType == InstantNotificationTypes.OppManaChanged && !notification.IsMe))
            {
                floatsEventsStack.RemoveAll(@event =>
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.FieldHpDecreased && notification.IsMe);
                floatsEventsStack.RemoveAll(@event =>
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.OppDamaged && notification.IsMe);
            }
            if (floatsEventsStack.Exists(@event =>
                @event is BattleFloatsEventNotification notification &&
                notification.NotificationType == InstantNotificationTypes.OppManaChanged && notification.IsMe))
            {
                floatsEventsStack.RemoveAll(@event =>
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.FieldHpDecreased && !notification.IsMe);
                floatsEventsStack.RemoveAll(@event =>
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.OppDamaged && !notification.IsMe);
            }
            // Folds the same side's HP-increased values into its mana-changed entry: mana 3 with
            // HP increases of 2 and 4 becomes mana 9, and both HP entries are removed.
            BattleFloatsEventNotification myFieldManaChanged = floatsEventsStack.Find(@event =>
                @event is BattleFloatsEventNotification notification &&
                notification.NotificationType == InstantNotificationTypes.FieldManaChanged && notification.IsMe) as BattleFloatsEventNotification;
            if (myFieldManaChanged != null)
            {
                int value = floatsEventsStack.FindAll(@event =>
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.FieldHpIncreased && notification.IsMe).Sum(@event => ((BattleFloatsEventNotification) @event).Value);
                myFieldManaChanged.Value += value;
                floatsEventsStack.RemoveAll(@event => !ReferenceEquals(@event, myFieldManaChanged) &&
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.FieldHpIncreased && notification.IsMe);
            }
            BattleFloatsEventNotification oppFieldManaChanged = floatsEventsStack.Find(@event =>
                @event is BattleFloatsEventNotification notification &&
                notification.NotificationType == InstantNotificationTypes.FieldManaChanged && !notification.IsMe) as BattleFloatsEventNotification;
            if (oppFieldManaChanged != null)
            {
                int value = floatsEventsStack.FindAll(@event =>
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.FieldHpIncreased && !notification.IsMe).Sum(@event => ((BattleFloatsEventNotification) @event).Value);
                oppFieldManaChanged.Value += value;
                floatsEventsStack.RemoveAll(@event => !ReferenceEquals(@event, oppFieldManaChanged) &&
                    @event is BattleFloatsEventNotification notification &&
                    notification.NotificationType == InstantNotificationTypes.FieldHpIncreased && !notification.IsMe);
            }
            // List.Sort is not stable, so entries with equal Order may change their relative
            // position.
            floatsEventsStack.Sort((x, y) => x.Order.CompareTo(y.Order));
            for (var i = 0; i < floatsEventsStack.Count; i++)
            {
                var floatEvent = floatsEventsStack[i];
                // Only entries whose type is a key of collapsableNotificationsTypesMap are merged
                // and get a separator assigned.
                if (floatEvent is BattleFloatsEventNotification notification &&
                    collapsableNotificationsTypesMap.TryGetValue(notification.NotificationType, out var types) &&
                    types.Contains(notification.NotificationType))
                {
                    // Later entries of the same type and side are added into this one and removed:
                    // experience values 2, 3 and -1 for the local side become one entry of 4.
                    for (int j = i + 1; j < floatsEventsStack.Count; j++)
                    {
                        AbstractBattleFloatsEvent otherEvent = floatsEventsStack[j];
                        if (otherEvent is BattleFloatsEventNotification otherNotification &&
                            otherNotification.NotificationType == notification.NotificationType &&
                            otherNotification.IsMe == notification.IsMe)
                        {
                            notification.Value += otherNotification.Value;
                            // Decrementing j makes the loop recheck the element that shifted into
                            // the removed slot.
                            floatsEventsStack.RemoveAt(j--);
                        }
                    }

                    bool isCollectionChipCurrent = chipsCollectionNotificationTypes.Contains(notification.NotificationType);
                    // Looks at the entry before this one after sorting and merging; it must be a
                    // chip type on the same side.
                    bool isCollectionChipPrevious = i > 0 && floatsEventsStack[i - 1] is BattleFloatsEventNotification previous &&
                                                chipsCollectionNotificationTypes.Contains(previous.NotificationType) && previous.IsMe == notification.IsMe;
                    if (isCollectionChipCurrent && isCollectionChipPrevious)
                    {
                        // For example, a local experience change followed by a local level change
                        // joins the level text to the previous one with a space.
                        floatEvent.Separator = chipsCollectionSeparator;
                    }
                    else
                    {
                        floatEvent.Separator = regularSeparator;
                    }
                }
            }
            
            // Trigger events have no Processor and are skipped here.
            foreach (AbstractBattleFloatsEvent floatsEvent in floatsEventsStack.Where(stackEvent => stackEvent.Processor != null))
            {
                queue.Enqueue(floatsEvent.Processor);
            }

            // Queued after all processors so that, when run, it finds their text in the shared
            // builder.
            queue.Enqueue(MakeFloat(stringBuilder));
            // The queued enumerators still refer to their events, so clearing the list does not
            // affect the work already queued.
            floatsEventsStack.Clear();
        }
    }
}
