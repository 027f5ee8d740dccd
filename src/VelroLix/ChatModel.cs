/*
 * Runs the game's chat client: it polls a server chat endpoint, sorts incoming messages into
 * per-channel reactive lists, sends player messages and tracks per-channel cooldown timers. Once
 * server interaction is allowed, a per-frame micro coroutine counts down
 * `_timeBeforeNextServerRequest` and calls `UpdateChat` when it reaches zero. Both polling and
 * sending parse the reply through `onChatMessageCome`, which updates the last message ids and sets
 * the next poll delay. `serverInteractionIsForbidden` stops the coroutine and clears the updating
 * flag, so a later allow starts polling afresh. The minimized state of the chat is kept in
 * PlayerPrefs.
 */
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using UniRx;
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Convergence;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Xml;
using VelroLix.Chat;
using System.Xml.Linq;
using System.Text;
using VelroLix.XmlModels.GamePhpChat;

namespace VelroLix {

    public class ChatModel : ServicesInitializerByServerReadyMonoBeh {

        [SerializeField]
        private GamePhpChatValue _gamePhpChatValue;


        [SerializeField]
        private IntValue _heroLocation;

        [SerializeField]
        private NewLocationGraphValue _locationGraph;

        [SerializeField]
        private ConvergenceConnectorValue _convergence;

        /// <summary>
        /// Per-channel message lists filled by `onChatMessageCome`; each parsed message goes to at
        /// most one of these, chosen by its channel.
        /// </summary>
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _nothingMessages;
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _commonMessages;
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _tradeMessages;
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _clanMessages;
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _privateMessages;
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _raceMessages;
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _systemMessages;

        /// <summary>
        /// Receives every non-markup message, including those whose channel matches none of the
        /// per-channel lists.
        /// </summary>
        [SerializeField]
        private ChatMessageListReactiveCollectionValue _allMessages;

        /// <summary>
        /// Cooldown timers in seconds, set from server replies after sending and decreased toward
        /// zero every frame by `fastUdpdate`.
        /// </summary>
        [SerializeField]
        private FloatReactiveStatefulValue _commonTimer;
        [SerializeField]
        private FloatReactiveStatefulValue _tradeTimer;
        [SerializeField]
        private FloatReactiveStatefulValue _clanTimer;
        [SerializeField]
        private FloatReactiveStatefulValue _privateTimer;
        [SerializeField]
        private FloatReactiveStatefulValue _raceTimer;
        [SerializeField]
        private FloatReactiveStatefulValue _systemTimer;

        [SerializeField]
        private FloatReactiveStatefulValue _logsTimer;

        [SerializeField]
        private ChatChannelReactiveStatefulValue _chatChannel;

        /// <summary>
        /// Write permissions per channel, set in `serverInteractionIsAllowed`; system and logs are
        /// always published as false there.
        /// </summary>
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInClanChat;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInRaceChat;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInCommonChat;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInTradeChat;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInPrivateChat;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInSystemChat;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInLogsChat;

        //JS actions react state
        [SerializeField]
        private JsActionReactiveStatelessValue _jsActionReactiveStatelessValue;

        /// <summary>
        /// PlayerPrefs key under which the minimized flag is stored as 1 or 0.
        /// </summary>
        [SerializeField]
        private string _chatIsMinimizedDbKey = "chat-isMinimized";
        [SerializeField]
        private BoolReactiveStatefulValue _chatIsMinimized;

        /// <summary>
        /// Shared buffer for the neighbour-location list in `SendChatMessage`; it must be cleared
        /// after each request or ids would pile up into the next one.
        /// </summary>
        private StringBuilder _sb = new StringBuilder();

        /// <summary>
        /// Latest group and private message ids from the last parsed reply, sent back as `msgID`
        /// and `msgPrvID` in every request.
        /// </summary>
        private int _lastMessageId;

        private int _lastPrivateMessageId;

        private bool isChatUpdating = false;

        private IDisposable _fastUpdateCT;

        private IDisposable _chatAskingIntervalCt;

        /// <summary>
        /// Seconds left until the next poll; the frame loop calls `UpdateChat` while it is zero,
        /// and replies or errors set it again.
        /// </summary>
        private float _timeBeforeNextServerRequest;

        private IMainHostNameProvider mainProvider;

        private XmlDataProvider xmlProvider;

        [SerializeField]
        private IntValue _requestTriesCount;

        /// <summary>
        /// Reset to zero after each successful poll.
        /// </summary>
        private int _requestTriesCounter;

        /// <summary>
        /// Restores the minimized flag before `Start` subscribes to it: any stored nonzero value
        /// means minimized. The host name and XML providers are also fetched here, so they are
        /// ready before polling begins.
        /// </summary>
        private void Awake() {
            if(PlayerPrefs.HasKey(_chatIsMinimizedDbKey)) {
                _chatIsMinimized.Publish(PlayerPrefs.GetInt(_chatIsMinimizedDbKey) != 0);
            }
            
            mainProvider = _convergence.Value.Ask<IMainHostNameProvider>();
            xmlProvider  = _convergence.Value.Ask<XmlDataProvider>();
        }

        protected override void Start() {
            base.Start();

            // Writes every new minimized value back to PlayerPrefs so it survives restarts.
            _chatIsMinimized.ReactiveValue.Subscribe(value => {
                PlayerPrefs.SetInt(_chatIsMinimizedDbKey, value ? 1 : 0);
            });
        }

        protected override void serverInteractionIsAllowed() {
            base.serverInteractionIsAllowed();

            _canWriteInCommonChat.Publish(true);
            _canWriteInTradeChat.Publish(true);
            _canWriteInPrivateChat.Publish(true);

            // `First` throws if the chat config has no "RaceChat" parameter, so this method
            // requires the config to be loaded first.
            int raceChatCost = 
                _gamePhpChatValue.Value.Chat.Fv.Param
                    .Where(p => p.Name == "RaceChat")
                    .First()
                    .Value
                    .ToInt32();

            // A negative cost disables race chat. For example, a cost of 30 enables it and starts
            // the race timer at 30, while -1 disables it and sets the timer to 0.
            _canWriteInRaceChat.Publish(raceChatCost >= 0);

            if (_canWriteInRaceChat.Value)
                _raceTimer.Publish(raceChatCost);
            else
                _raceTimer.Publish(0);

            // Clan chat is writable when the "InClan" parameter is any nonzero integer.
            _canWriteInClanChat.Publish(
                _gamePhpChatValue.Value.Chat.Fv.Param
                    .Where(p => p.Name == "InClan")
                    .First()
                    .Value
                    .ToInt32() != 0
            );

            _canWriteInSystemChat.Publish(false);
            _canWriteInLogsChat.Publish(false);

            // The null check keeps repeated allow calls from starting a second loop; forbidding
            // sets it back to null so a later allow can restart it.
            if (_fastUpdateCT == null)
                _fastUpdateCT = Observable.FromMicroCoroutine(() => fastUdpdate())
                    .Subscribe();
        }

        /// <summary>
        /// Runs once per frame with no end; only disposing `_fastUpdateCT` stops it.
        /// </summary>
        private System.Collections.IEnumerator fastUdpdate() {
            while (true) {
                _timeBeforeNextServerRequest =
                    Mathf.Clamp(_timeBeforeNextServerRequest - Time.deltaTime, 0f, float.MaxValue);

                // This fires on every frame while the countdown stays at zero; the
                // `isChatUpdating` guard in `UpdateChat` keeps that from sending duplicate
                // requests while one is in flight.
                if(_timeBeforeNextServerRequest == 0f) {
                    UpdateChat();
                }

                float commonTimerValue = _commonTimer.Value;
                float tradeTimerValue = _tradeTimer.Value;
                float clanTimerValue = _clanTimer.Value;
                float privateTimerValue = _privateTimer.Value;
                float raceTimerValue = _raceTimer.Value;
                float systemTimerValue = _systemTimer.Value;
                float logsTimerValue = _logsTimer.Value;

                // Each timer drops by the frame time and is clamped at zero. For example, 0.01
                // left with a 0.016 frame gives 0, never a negative value.
                _commonTimer.Publish(Mathf.Clamp(commonTimerValue - Time.deltaTime, 0f, float.MaxValue));
                _tradeTimer.Publish(Mathf.Clamp(tradeTimerValue - Time.deltaTime, 0f, float.MaxValue));
                _clanTimer.Publish(Mathf.Clamp(clanTimerValue - Time.deltaTime, 0f, float.MaxValue));
                _privateTimer.Publish(Mathf.Clamp(privateTimerValue - Time.deltaTime, 0f, float.MaxValue));
                _raceTimer.Publish(Mathf.Clamp(raceTimerValue - Time.deltaTime, 0f, float.MaxValue));
                _systemTimer.Publish(Mathf.Clamp(systemTimerValue - Time.deltaTime, 0f, float.MaxValue));
                _logsTimer.Publish(Mathf.Clamp(logsTimerValue - Time.deltaTime, 0f, float.MaxValue));
                yield return null;
            }
        }

        /// <summary>
        /// The flag is cleared in the success callback, and a failed fetch clears it as well so
        /// polling is retried after a short wait.
        /// </summary>
        public void UpdateChat() {
            // While a poll is outstanding, further calls do nothing.
            if(!isChatUpdating) {
                isChatUpdating = true;
                sendChatRequest(() => { _requestTriesCounter = 0; isChatUpdating = false; });
            }
        }

        /// <summary>
        /// Sends a player message, passing the hero location and up to eight surrounding location
        /// ids, then parses the reply like a poll. The returned observable applies the cooldown for
        /// the channel that was used.
        /// </summary>
        public IObservable<ChatResponse> SendChatMessage(string textToSend, ChatChannel channel) {
            // Without a location graph, `_sb` stays empty and the request carries `locList={}`.
            if (_locationGraph.Value != null) {
                Vector2Int heroLocationCoordinates = _locationGraph.Value.GetLocationCoordinates(_heroLocation.Value);

                bool hasPreviousPropertiesGoing = false;

                // Neighbours are checked row by row from top-left to bottom-right, comma-separated
                // only between existing ones. For example, if only the cells above and to the
                // right exist, the list is "idAbove,idRight".
                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.up + Vector2Int.left)) {
                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.up + Vector2Int.left));
                    hasPreviousPropertiesGoing = true;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.up)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.up));
                    hasPreviousPropertiesGoing = true;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.up + Vector2Int.right)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.up + Vector2Int.right));
                    hasPreviousPropertiesGoing = true; ;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.left)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.left));
                    hasPreviousPropertiesGoing = true;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.right)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.right));
                    hasPreviousPropertiesGoing = true;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.down + Vector2Int.left)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.down + Vector2Int.left));
                    hasPreviousPropertiesGoing = true;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.down)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.down));
                    hasPreviousPropertiesGoing = true;
                }

                if (_locationGraph.Value.ContainsLocationAtCoordinates(heroLocationCoordinates + Vector2Int.down + Vector2Int.right)) {
                    if (hasPreviousPropertiesGoing)
                        _sb.Append(',');

                    _sb.Append(_locationGraph.Value.GetLocationIdByLocationCoordinates(heroLocationCoordinates + Vector2Int.down + Vector2Int.right));
                    hasPreviousPropertiesGoing = true;
                }
            }

            // Both the poll and the send requests use the fixed value 63 for `lChannel`.
            int lChannel = 63;
            int wChannel = (int)channel;

            // Private messages are sent with `wChannel` 1 instead of the enum value of `Private`.
            if (channel == ChatChannel.Private)
                wChannel = 1;

            // The triple braces wrap the buffer's content in literal braces, giving for example
            // `locList={12,13}`.
            string request =
                $"{_gamePhpChatValue.Value.Chatline.Fv.Param.Where((p) => p.Name == "ChatProcUrl").First().Value.UnEscapeURL()}" +
                $"?textMsg={textToSend.EscapeURL()}" +
                $"&locID={_heroLocation.Value}" +
                $"&locList={{{_sb}}}" +
                $"&msgID={_lastMessageId}" +
                $"&lChannel={lChannel}" +
                $"&msgPrvID={_lastPrivateMessageId}" +
                $"&wChannel={wChannel}" +
                $"&xml=1";


            // Clearing right after the string is built leaves the shared buffer empty for the next
            // send.
            _sb.Clear();

            // Unlike polling, the send goes through `_httpHost` and `_httpServer` with a '/'
            // between host and path.
            request = $"{_httpHost.Value}/{request}";

            IObservable<string> observable = _httpServer.GetRequestStringObservable(request);

            // Parsing here also appends any returned messages to the lists and moves the message
            // ids and poll delay, exactly as a poll reply does.
            return observable
                .Select(xmlText => onChatMessageCome(xmlText))
                .Do(response => {
                    // An error reply yields the default `ChatResponse`, and then no timer is
                    // changed.
                    if (EqualityComparer<ChatResponse>.Default.Equals(response, default(ChatResponse)))
                        return;

                    switch (channel) {
                        case ChatChannel.Common:
                            _commonTimer.Publish(response.Status.Timer);
                            break;
                        case ChatChannel.Clan:
                            _clanTimer.Publish(response.Status.Timer);
                            break;
                        case ChatChannel.Trade:
                            // The trade timer is set to 120 whatever the reply holds; race uses
                            // the reply's `RaceChatTimer`, and the other channels use `Timer`.
                            _tradeTimer.Publish(120);
                            break;
                        case ChatChannel.Private:
                            _privateTimer.Publish(response.Status.Timer);
                            break;
                        case ChatChannel.Race:
                            _raceTimer.Publish(response.Status.RaceChatTimer);
                            break;
                        case ChatChannel.LocationRace:
                            _commonTimer.Publish(response.Status.Timer);
                            break;
                    }
                });
        }

        /// <summary>
        /// Stops polling. Clearing `isChatUpdating` means a poll that was in flight cannot block
        /// polling after interaction is allowed again.
        /// </summary>
        protected override void serverInteractionIsForbidden() {
            base.serverInteractionIsForbidden();

            _chatAskingIntervalCt?.Dispose();
            _chatAskingIntervalCt = null;

            isChatUpdating = false;

            _fastUpdateCT?.Dispose();
            _fastUpdateCT = null;
        }

        /// <summary>
        /// MUST be called on Main Thread. <br/>
        /// </summary>
        private void sendChatRequest(System.Action sucessCallback) {
            // Polls with an empty message and empty location list, and reports the currently
            // selected channel as `wChannel`.
            string request =
                $"{_gamePhpChatValue.Value.Chatline.Fv.Param.Where((p) => p.Name == "ChatProcUrl").First().Value.UnEscapeURL()}" +
                $"?textMsg=" +
                $"&locID={_heroLocation.Value}" +
                $"&locList={{}}" +
                $"&msgID={_lastMessageId}" +
                $"&lChannel=63" +
                $"&msgPrvID={_lastPrivateMessageId}" +
                $"&wChannel={(int)_chatChannel.Value}" +
                $"&xml=1";

            // The query is appended directly to the main host URL. After a parsed reply the
            // success callback runs even when the server returned an error document, so the flag
            // clears while the 5-second delay set in parsing still holds off the next poll.
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + request, (XDocument xDocument) => {
                onChatMessageCome(xDocument.ToString());
                sucessCallback?.Invoke();
            },
            (error) => {
                // A failure logs the error, clears the updating flag and waits before the next
                // poll, as after a server error.
                Debug.LogError("ChatModel: XML document  failed to load, sorry. " + error);
                _timeBeforeNextServerRequest = 5f;
                isChatUpdating = false;
            });
        }

        /// <summary>
        /// Parses one XML reply, routes its messages to the lists and returns the response, or the
        /// default value for an error document.
        /// </summary>
        private ChatResponse onChatMessageCome(string xmlText) {
            // The text is read first as an error document; only if it is not an error is it parsed
            // again as a message list.
            VelroLix.XmlModels.Error.Root xErrorDocument = xmlText.ToXml<VelroLix.XmlModels.Error.Root>();

            if (xErrorDocument.IsError) {
                Debug.LogError("Chat message request returned error: " + xErrorDocument.Error + ". XmlText: " + xmlText);
                _timeBeforeNextServerRequest = 5f;
                // Returning default skips the id and delay updates below, so the next poll waits 5
                // seconds and asks again from the same ids.
                return default;
            }

            ChatResponse response = new ChatResponse(xmlText.ToXml<VelroLix.XmlModels.ChatMessages.Root>());
            ChatStatus chatStatus = response.Status;

            // The ids are taken from the reply's status, so a message that repeats in a later
            // reply would be added again.
            _lastMessageId = chatStatus.LastGroupMessageId;
            _lastPrivateMessageId = chatStatus.LastPrivateMessageId;

            for (int i = 0; i < response.Messages.Length; i++) {
                ChatMessage message = response.Messages[i];

                // Messages that parse as markup events are never shown in any list. Only JS action
                // events are published; other event kinds are dropped.
                VelroLix.Markup.IMarkupEvent markupEvent = VelroLix.Markup.MarkupTextParser.ParseEvent(message.Text);

                if (markupEvent != null) {
                    if(markupEvent is VelroLix.Markup.JsActionMarkupEvent) {
                        Debug.Log($"Publishing bonus: {markupEvent}");
                        _jsActionReactiveStatelessValue.Publish(markupEvent as VelroLix.Markup.JsActionMarkupEvent);
                    }
                    continue;
                }

                switch (message.Channel) {
                    case ChatChannel.Nothing:
                        _nothingMessages.Value.Add(message);
                        break;
                    case ChatChannel.Common:
                        _commonMessages.Value.Add(message);
                        break;
                    case ChatChannel.Trade:
                        _tradeMessages.Value.Add(message);
                        break;
                    case ChatChannel.Clan:
                        _clanMessages.Value.Add(message);
                        break;
                    case ChatChannel.Private:
                        _privateMessages.Value.Add(message);
                        break;
                    case ChatChannel.Race:
                        _raceMessages.Value.Add(message);
                        break;
                    case ChatChannel.System:
                        _systemMessages.Value.Add(message);
                        break;
                    default:
                        break;
                } // switch

                _allMessages.Value.Add(message);

            } // for

            // The server's `ReloadIn` sets the next poll delay, counted down in seconds by the
            // frame loop; 10 means the next poll comes about 10 seconds later, and 0 means the
            // next frame.
            _timeBeforeNextServerRequest = response.Status.ReloadIn;

            return response;
        }
    }
}
