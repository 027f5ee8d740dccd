/*
 * Drives the chat input panel. At start it loads each channel's chat settings from PlayerPrefs,
 * creating and saving defaults when none are stored, and publishes them into shared reactive
 * values. It then wires the buttons, the input field and the smiles window. The selected channel
 * and its write-permission flag decide whether the input field and the smiles window can be used.
 * Sending may reroute the text to Common or Private by a leading prefix, checks that channel's
 * timer and a pending-send guard, calls the model, and schedules a chat refresh after a successful
 * send. ShowSettings gives a settings editor a session whose callbacks publish, restore or persist
 * a cloned copy, and ChatResponse converts a parsed XML chat reply.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZenbeRix.Common.Smiles.Scripts;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VelroLix.Chat
{
    public class ChatPresenter : ServicesInitializerByServerReadyMonoBeh
    {
        [SerializeField]
        private ChatModel _model;

        [SerializeField]
        private GameObject _view;
        [SerializeField]
        private TMP_InputField _inputField;
        [SerializeField]
        private SmilesSelectionWindowCompound _smilesWindow;

        [SerializeField]
        private UnityEngine.UI.Button _minimizeButton;
        [SerializeField]
        private UnityEngine.UI.Button _enterButton;
        [SerializeField]
        private UnityEngine.UI.Button _smilesButton;
        [SerializeField]
        private UnityEngine.UI.Button _clearButton;

        /// <summary>
        /// Channel read by onEnter to choose where a message goes.
        /// </summary>
        [SerializeField]
        private ChatChannelReactiveStatefulValue _chatChannel;

        /// <summary>
        /// Per-channel write permissions; updateInputInteractivity reads only the one for the
        /// selected channel.
        /// </summary>
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInCommon;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInTrade;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInClan;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInRace;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInPrivate;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInSystem;
        [SerializeField]
        private BoolReactiveStatefulValue _canWriteInLogs;

        /// <summary>
        /// Per-channel timers checked in onEnter: a send goes through only when the target
        /// channel's value is exactly 0, so 0.1 already blocks it.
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

        /// <summary>
        /// Selected channel used by Start, ShowSettings and updateInputInteractivity.
        /// </summary>
        [SerializeField]
        private ChatChannelReactiveStatefulValue _chatChannelValue;
        [SerializeField]
        private ConvergenceConnectorValue _convergence;
        [SerializeField]
        private ChatChannelSettingsEditingSessionReactiveStatelessValue _settingsEditingSession;
        /// <summary>
        /// Per-channel settings, published from the bundle at start and republished by the
        /// ShowSettings callbacks.
        /// </summary>
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _commonChannelSetting;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _tradeChannelSetting;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _clanChannelSetting;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _privateChannelSetting;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _raceChannelSetting;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _systemChannelSetting;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _logsChannelSetting;
        [SerializeField]
        private BoolReactiveStatefulValue _chatIsMinimized;

        /// <summary>
        /// Holds every channel's settings; its JSON is stored in PlayerPrefs under the key held in
        /// _chatChannelsSettingsKeyValue.
        /// </summary>
        [SerializeField]
        private ChatChannelSettingsBundleValue _settingsBundleValue;

        [SerializeField]
        private StringValue _chatChannelsSettingsKeyValue;

        private Regex _sendCommonMessageText;
        private Regex _sendPrivateMessageText;

        /// <summary>
        /// Matches at the start of the text: optional non-word characters, the prefix, more
        /// non-word characters, then a bracketed non-empty name without brackets. For "to", both
        /// "to [Ann] hi" and "-to: [Ann]" match, but "tomorrow [Ann]" fails because "m" follows the
        /// prefix where only non-word characters or "[" may come. Matching is case sensitive, so
        /// "To [Ann]" fails.
        /// </summary>
        private string getMessageRegexText(string prefix) => "^\\W*?" + prefix + "\\W*\\[[^\\[\\]]+\\]";

        protected override void Start()
        {
            base.Start();
            // Built before the send handlers are subscribed below, so onEnter always finds both
            // patterns set.
            _sendCommonMessageText = new Regex(getMessageRegexText("to"), RegexOptions.Compiled);
            _sendPrivateMessageText = new Regex(getMessageRegexText("prv"), RegexOptions.Compiled);
            // The selected channel starts as Common each time the presenter starts.
            _chatChannelValue.Publish(ChatChannel.Common);

            // With no stored key, a default bundle is published and written as JSON, so later
            // starts take the else branch.
            if (!PlayerPrefs.HasKey(_chatChannelsSettingsKeyValue.Value))
            {
                _settingsBundleValue.Publish(new ChatChannelSettingsBundle());
                PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                PlayerPrefs.Save();
            }
            else
            {
                _settingsBundleValue.Publish(JsonUtility.FromJson<ChatChannelSettingsBundle>(PlayerPrefs.GetString(_chatChannelsSettingsKeyValue.Value)));
            }
            // Publishes each channel's part of the bundle into its own reactive value. If this
            // throws, for example because the bundle is null, the catch publishes a default bundle
            // and overwrites the stored JSON; channel values already published before the failure
            // keep what they received.
            try
            {
                _commonChannelSetting.Publish(_settingsBundleValue.Value.Common);
                _tradeChannelSetting.Publish(_settingsBundleValue.Value.Trade);
                _clanChannelSetting.Publish(_settingsBundleValue.Value.Clan);
                _privateChannelSetting.Publish(_settingsBundleValue.Value.Private);
                _raceChannelSetting.Publish(_settingsBundleValue.Value.Race);
                _systemChannelSetting.Publish(_settingsBundleValue.Value.System);
                _logsChannelSetting.Publish(_settingsBundleValue.Value.Logs);
            }
            catch (Exception e)
            {
                Debug.LogWarning("ChatPresenter: " + e.Message);
                _settingsBundleValue.Publish(new ChatChannelSettingsBundle());
                PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                PlayerPrefs.Save();
            }
            // A picked smile is appended as ":code:" only while the field is interactable, and the
            // window closes either way; code "smile" with text "hi " gives "hi :smile:".
            _smilesWindow.OnSmileSelected += smile =>
            {
                if (_inputField.interactable)
                    _inputField.text += $":{smile.Code}:";
                _smilesWindow.SetActive(false);
            };
            // canOpenSmilesWindow is kept by updateInputInteractivity from the selected channel's
            // write permission.
            _smilesButton.OnClickAsObservable().Subscribe(_ =>
            {
                if (canOpenSmilesWindow)
                    _smilesWindow.SetActive(true);
            });
            _clearButton.OnClickAsObservable().Subscribe(_ => _inputField.text = string.Empty);
            // The enter button and submitting the field both send through onEnter.
            _enterButton.OnClickAsObservable().Subscribe(_ => onEnter());
            _inputField.onSubmit.AsObservable().Subscribe(_ => onEnter());
            // A change to any permission flag or to the selected channel recomputes the input
            // state.
            _canWriteInCommon.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _canWriteInTrade.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _canWriteInClan.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _canWriteInRace.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _canWriteInPrivate.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _canWriteInSystem.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _canWriteInLogs.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            _chatChannelValue.ReactiveValue.Subscribe(_ => updateInputInteractivity());
            // Minimizing hides the panel view, and the minimize button toggles the shared flag.
            _chatIsMinimized.ReactiveValue.Subscribe(value => _view.SetActive(!value));
            _minimizeButton.OnClickAsObservable().Subscribe(_ => _chatIsMinimized.Publish(!_chatIsMinimized.Value));
        }

        /// <summary>
        /// Builds an editing session for the channel held in _chatChannelValue. The editor works on
        /// a clone: OnModified republishes the clone, OnCancel republishes the object that was
        /// current when the session began, and OnApply stores the clone in the bundle and saves the
        /// whole bundle as JSON. Channels without a case, such as LocationRace, return without
        /// publishing a session.
        /// </summary>
        public void ShowSettings(ChatChannel channel)
        {
            ChatChannelSettings newSettings = null;
            Action onApply = null;
            Action onCancel = null;
            Action onModified = null;
            switch (_chatChannelValue.Value)
            {
                case ChatChannel.Common:
                    // initialSettings is declared here but shared by every case of the switch;
                    // only one case runs per call, so the cancel callback sees the value set by
                    // its own case.
                    ChatChannelSettings initialSettings = _commonChannelSetting.Value;
                    ChatChannelSettings newSettings2 = initialSettings.Clone();
                    onApply = () =>
                    {
                        // Replaces only this channel's entry, then serializes the whole bundle, so
                        // the other channels are written back unchanged.
                        _settingsBundleValue.Value.Common = newSettings2;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _commonChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        // Publishing null first makes the next publish a change from null, so
                        // listeners receive the clone again even when it was already the published
                        // value.
                        _commonChannelSetting.Publish(null);
                        _commonChannelSetting.Publish(newSettings2);
                    };
                    newSettings = newSettings2;
                    break;
                // The remaining cases repeat the Common pattern, each with its own reactive value
                // and bundle field.
                case ChatChannel.Clan:
                    initialSettings = _clanChannelSetting.Value;
                    ChatChannelSettings newSettings3 = _clanChannelSetting.Value.Clone();
                    onApply = () =>
                    {
                        _settingsBundleValue.Value.Clan = newSettings3;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _clanChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        _clanChannelSetting.Publish(null);
                        _clanChannelSetting.Publish(newSettings3);
                    };
                    newSettings = newSettings3;
                    break;
                case ChatChannel.Trade:
                    initialSettings = _tradeChannelSetting.Value;
                    ChatChannelSettings newSettings4 = _tradeChannelSetting.Value.Clone();
                    onApply = () =>
                    {
                        _settingsBundleValue.Value.Trade = newSettings4;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _tradeChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        _tradeChannelSetting.Publish(null);
                        _tradeChannelSetting.Publish(newSettings4);
                    };
                    newSettings = newSettings4;
                    break;
                case ChatChannel.Private:
                    initialSettings = _privateChannelSetting.Value;
                    ChatChannelSettings newSettings5 = _privateChannelSetting.Value.Clone();
                    onApply = () =>
                    {
                        _settingsBundleValue.Value.Private = newSettings5;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _privateChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        _privateChannelSetting.Publish(null);
                        _privateChannelSetting.Publish(newSettings5);
                    };
                    newSettings = newSettings5;
                    break;
                case ChatChannel.Race:
                    initialSettings = _raceChannelSetting.Value;
                    ChatChannelSettings newSettings6 = _raceChannelSetting.Value.Clone();
                    onApply = () =>
                    {
                        _settingsBundleValue.Value.Race = newSettings6;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _raceChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        _raceChannelSetting.Publish(null);
                        _raceChannelSetting.Publish(newSettings6);
                    };
                    newSettings = newSettings6;
                    break;
                case ChatChannel.System:
                    initialSettings = _systemChannelSetting.Value;
                    ChatChannelSettings newSettings7 = _systemChannelSetting.Value.Clone();
                    onApply = () =>
                    {
                        _settingsBundleValue.Value.System = newSettings7;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _systemChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        _systemChannelSetting.Publish(null);
                        _systemChannelSetting.Publish(newSettings7);
                    };
                    newSettings = newSettings7;
                    break;
                case ChatChannel.Logs:
                    initialSettings = _logsChannelSetting.Value;
                    ChatChannelSettings newSettings8 = _logsChannelSetting.Value.Clone();
                    onApply = () =>
                    {
                        _settingsBundleValue.Value.Logs = newSettings8;
                        PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                        PlayerPrefs.Save();
                    };
                    onCancel = () => _logsChannelSetting.Publish(initialSettings);
                    onModified = () =>
                    {
                        _logsChannelSetting.Publish(null);
                        _logsChannelSetting.Publish(newSettings8);
                    };
                    newSettings = newSettings8;
                    break;
                default:
                    return;
            }
            // The session carries the channel, the clone to edit and the three callbacks for
            // whatever subscribes to _settingsEditingSession.
            _settingsEditingSession.Publish(new ChatChannelSettingsEditingSession
            {
                Channel = _chatChannelValue.Value,
                Settings = newSettings,
                OnApply = onApply,
                OnModified = onModified,
                OnCancel = onCancel
            });
        }

        /// <summary>
        /// True until the first updateInputInteractivity call; afterwards it mirrors the selected
        /// channel's write permission.
        /// </summary>
        private bool canOpenSmilesWindow = true;
        /// <summary>
        /// Sets the field's interactivity and the smiles permission from the selected channel's
        /// flag; channels without a case, such as LocationRace, disable both. Closing the smiles
        /// window when writing is not allowed stops a window opened earlier from staying up after a
        /// channel switch.
        /// </summary>
        private void updateInputInteractivity()
        {
            switch (_chatChannelValue.Value)
            {
                case ChatChannel.Common:
                    _inputField.interactable = _canWriteInCommon.Value;
                    canOpenSmilesWindow = _canWriteInCommon.Value;
                    break;
                case ChatChannel.Trade:
                    _inputField.interactable = _canWriteInTrade.Value;
                    canOpenSmilesWindow = _canWriteInTrade.Value;
                    break;
                case ChatChannel.Clan:
                    _inputField.interactable = _canWriteInClan.Value;
                    canOpenSmilesWindow = _canWriteInClan.Value;
                    break;
                case ChatChannel.Private:
                    _inputField.interactable = _canWriteInPrivate.Value;
                    canOpenSmilesWindow = _canWriteInPrivate.Value;
                    break;
                case ChatChannel.Race:
                    _inputField.interactable = _canWriteInRace.Value;
                    canOpenSmilesWindow = _canWriteInRace.Value;
                    break;
                case ChatChannel.System:
                    _inputField.interactable = _canWriteInSystem.Value;
                    canOpenSmilesWindow = _canWriteInSystem.Value;
                    break;
                case ChatChannel.Logs:
                    _inputField.interactable = _canWriteInLogs.Value;
                    canOpenSmilesWindow = _canWriteInLogs.Value;
                    break;
                default:
                    _inputField.interactable = false;
                    canOpenSmilesWindow = false;
                    break;
            }
            if (!canOpenSmilesWindow)
                _smilesWindow.SetActive(false);
        }

        /// <summary>
        /// Sends the input text unless it is empty, a previous send is still pending, or the target
        /// channel's timer is not exactly zero; the last two cases show "No Spamming!" instead.
        /// </summary>
        private void onEnter()
        {
            string messageText = _inputField.text;
            if (string.IsNullOrEmpty(messageText))
                return;
            // The channel comes from _chatChannel, a separate serialized field from the
            // _chatChannelValue used elsewhere in this presenter.
            ChatChannel channel = _chatChannel.Value;
            // Outside Common and Clan, a leading "to [name]" sends to Common and a leading "prv
            // [name]" sends to Private, with "to" tried first. In Trade, "to [Ann] hi" goes to
            // Common and "prv [Ann] hi" goes to Private; in Clan both stay in Clan.
            if (channel != ChatChannel.Common && channel != ChatChannel.Clan)
            {
                Match match = _sendCommonMessageText.Match(messageText);
                if (match.Success)
                    channel = ChatChannel.Common;
                else
                {
                    match = _sendPrivateMessageText.Match(messageText);
                    if (match.Success)
                        channel = ChatChannel.Private;
                }
            }
            // LocationRace uses the common timer, and any channel without a case keeps 0, which
            // allows sending.
            float timerValue = 0f;
            switch (channel)
            {
                case ChatChannel.Common:
                    timerValue = _commonTimer.Value;
                    break;
                case ChatChannel.Clan:
                    timerValue = _clanTimer.Value;
                    break;
                case ChatChannel.Trade:
                    timerValue = _tradeTimer.Value;
                    break;
                case ChatChannel.Private:
                    timerValue = _privateTimer.Value;
                    break;
                case ChatChannel.Race:
                    timerValue = _raceTimer.Value;
                    break;
                case ChatChannel.System:
                    timerValue = _systemTimer.Value;
                    break;
                case ChatChannel.Logs:
                    timerValue = _logsTimer.Value;
                    break;
                case ChatChannel.LocationRace:
                    timerValue = _commonTimer.Value;
                    break;
            }
            // A non-null _sendMessageCT means a send is pending, so it guards against double
            // sends; the field stays disabled until a response or error arrives.
            if (_sendMessageCT == null && timerValue == 0f)
            {
                _inputField.interactable = false;
                _sendMessageCT = _model.SendChatMessage(messageText, channel).Subscribe(response =>
                {
                    // Every response re-enables the field and clears the guard, so another send is
                    // possible even when this message was not sent.
                    _inputField.interactable = true;
                    _sendMessageCT?.Dispose();
                    _sendMessageCT = null;
                    // Only a sent message clears and refocuses the field; otherwise the text stays
                    // for another attempt.
                    if (response.Status.MessageWasSent)
                    {
                        _inputField.text = string.Empty;
                        _inputField.Select();
                        // A pending refresh is replaced, so quick successive sends lead to one
                        // UpdateChat 0.5 seconds after the last success.
                        if (_updateTimerCT != null)
                            _updateTimerCT?.Dispose();
                        _updateTimerCT = Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
                        {
                            _updateTimerCT?.Dispose();
                            _updateTimerCT = null;
                            _model.UpdateChat();
                        });
                    }
                }, ex =>
                {
                    // An error is logged and the same cleanup as for a response runs, leaving the
                    // text in place.
                    Debug.LogError($"ChatPresenter: XML document  failed to load, sorry. {ex.Message}");
                    _inputField.interactable = true;
                    _sendMessageCT?.Dispose();
                    _sendMessageCT = null;
                });
            }
            else
            {
                // Reached both while a send is pending and while the timer is non-zero.
                var msgDisplay = _convergence.Value.Ask<Prividex.Code.Common.Interfaces.UI.MessageDisplay.IMessageDisplay>();
                msgDisplay.ShowMessage("No Spamming!");
            }
        }

        /// <summary>
        /// Set from the start of a send until its response or error; onEnter uses it as the
        /// pending-send guard.
        /// </summary>
        private IDisposable _sendMessageCT;
        /// <summary>
        /// Pending delayed UpdateChat, replaced on each successful send and cleared when it fires.
        /// </summary>
        private IDisposable _updateTimerCT;
    }

    [Serializable]
    public struct ChatResponse{
        public ChatMessage[] Messages;
        public ChatStatus Status;
        /// <summary>
        /// Sizes the array from the XML message count and converts each entry in order; an empty
        /// list gives an empty array.
        /// </summary>
        public ChatResponse(VelroLix.XmlModels.ChatMessages.Root chatResponseRoot)
        {
            Status = new ChatStatus(chatResponseRoot.Status);
            Messages = new ChatMessage[chatResponseRoot.Mesages.Message.Count];
            for (int i = 0; i < Messages.Length; i++)
                Messages[i] = new ChatMessage(chatResponseRoot.Mesages.Message[i]);
        }
        /// <summary>
        /// The default comparer checks arrays by reference, so two responses with equal but
        /// separate message arrays are not equal; Status uses its type's default equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ChatResponse response &&
                   EqualityComparer<ChatMessage[]>.Default.Equals(Messages, response.Messages) &&
                   EqualityComparer<ChatStatus>.Default.Equals(Status, response.Status);
        }
    }
}
