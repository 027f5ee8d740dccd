/*
 * Runs one chat tab button: shows its caption with an optional countdown, and narrows itself to a
 * maximum width by cutting the caption down to an ellipsis. It shows a new-messages marker while
 * the last received id is above the last read id. Reactive values drive the updates: timer changes
 * redo the text and width, and message-id changes re-check the marker. Width changes and marker
 * toggles publish _buttonsLayoutNeedUpdateFlag so the surrounding layout can reflow. Clicking
 * publishes the tab's channel, and ShowSettings starts an editing session on a copy of the channel
 * settings.
 */
using System;
using Prividex.Code.Common.Interfaces.UI.Hints;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Chat
{
    public class ChatMessagingTabButtonPresenter : ChatTabButtonPresenterBase
    {
        [SerializeField]
        private FloatReactiveStatefulValue _timer;
        [SerializeField]
        private IntReactiveStatefulValue _lastReadMessageId;
        [SerializeField]
        private IntReactiveStatefulValue _lastGotMessageId;
        [SerializeField]
        private BoolValue _buttonsLayoutNeedUpdateFlag;
        [SerializeField]
        private RectTransform _ownTransform;
        [SerializeField]
        private TextMeshProUGUI _text;
        [SerializeField]
        private RectTransform _textTransform;
        [SerializeField]
        private Image _newMessagesImage;

        [SerializeField]
        private string _buttonCaption;
        [SerializeField]
        private float _paddingWidthAddition;
        [SerializeField]
        private bool _newMessagesImageShowing = true;
        [SerializeField]
        private bool _showTimer;
        [SerializeField]
        private ChatChannel _channel;
        [SerializeField]
        private ChatChannelReactiveStatelessValue _wantedChannelWanted;
        [SerializeField]
        private ChatChannelSettingsReactiveStatefulValue _channelSettings;
        [SerializeField]
        private ChatChannelSettingsBundleValue _settingsBundleValue;
        [SerializeField]
        private StringValue _chatChannelsSettingsKeyValue;
        [SerializeField]
        private ChatChannelSettingsEditingSessionReactiveStatelessValue _settingsEditingSession;
        [SerializeField]
        private ConvergenceConnectorValue _convergence;

        /// <summary>
        /// The width is unbounded until SetMaximumButtonWidth is called. _hintIsRequired is set
        /// whenever the caption had to be cut, so hovering then shows the full caption.
        /// </summary>
        private float _maximumButtonWidth = float.MaxValue;
        private bool _hintIsRequired;

        private void Start()
        {
            _timer.ReactiveValue.Subscribe(_ => UpdateTextAndButtonWidth());
            _lastGotMessageId.ReactiveValue.Subscribe(_ => checkIfNeedToShowNewMessagesImage());
            _lastReadMessageId.ReactiveValue.Subscribe(_ => checkIfNeedToShowNewMessagesImage());
        }

        public void MouseEnter()
        {
            if (_hintIsRequired)
            {
                var hintsManager = _convergence.Value.Ask<ISimpleHintManager>();
                hintsManager.ShowHint(_buttonCaption);
            }
        }

        public void MouseExit()
        {
            if (_hintIsRequired)
            {
                var hintsManager = _convergence.Value.Ask<ISimpleHintManager>();
                hintsManager.CloseHint();
            }
        }

        public void ButtonClicked()
        {
            _wantedChannelWanted.Publish(_channel);
        }

        /// <summary>
        /// The timer is rounded up and split into two-digit minutes and seconds; for example, 125.3
        /// becomes 126, shown as "Caption 02:06". At zero or below the caption is returned
        /// unchanged.
        /// </summary>
        private string getFullButtonCaption(string caption = null)
        {
            if (_timer.Value > 0f)
                return string.Format("{0} {1:D2}:{2:D2}", caption, Mathf.CeilToInt(_timer.Value) / 60, Mathf.CeilToInt(_timer.Value) % 60);
            else
                return caption;
        }

        /// <summary>
        /// The width comes from the measured caption text plus padding plus the marker width while
        /// the marker is enabled, rounded up. It re-checks the marker first, so that call can
        /// toggle it.
        /// </summary>
        internal override float GetPreferredButtonWidth(string caption = null)
        {
            string captionToCheck = caption != null ? caption : _buttonCaption;
            string buttonCaption = getFullButtonCaption(captionToCheck);
            Vector2 preferredWidthsHeights = _text.GetPreferredValues(captionToCheck);
            checkIfNeedToShowNewMessagesImage();
            return Mathf.CeilToInt(preferredWidthsHeights.x + _paddingWidthAddition + (_newMessagesImage.enabled ? _newMessagesImage.GetComponent<RectTransform>().rect.width : 0f));
        }

        internal override void SetMaximumButtonWidth(float width)
        {
            _maximumButtonWidth = width;
            UpdateTextAndButtonWidth();
        }

        /// <summary>
        /// When the button is too wide, the caption is shortened one character at a time with "..."
        /// added, starting with the full caption plus "...". If even one character plus "..." is
        /// too wide, that string loses 0, 1 and then 2 more characters: "T..." becomes "T.." and
        /// then "T". The hint flag depends only on the first width check.
        /// </summary>
        internal override void UpdateTextAndButtonWidth()
        {
            float preferredButtonWidth = GetPreferredButtonWidth();
            string newCaption = _buttonCaption;

            if (preferredButtonWidth > _maximumButtonWidth)
            {
                for (int i = 0; i < _buttonCaption.Length; i++)
                {
                    newCaption = _buttonCaption.Substring(0, _buttonCaption.Length - i) + "...";
                    preferredButtonWidth = GetPreferredButtonWidth(newCaption);
                    if (preferredButtonWidth <= _maximumButtonWidth)
                    {
                        break;
                    }
                }

                if (preferredButtonWidth > _maximumButtonWidth)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        newCaption = newCaption.Substring(0, newCaption.Length - i);
                        preferredButtonWidth = GetPreferredButtonWidth(newCaption);
                        if (preferredButtonWidth <= _maximumButtonWidth)
                        {
                            break;
                        }
                    }
                }
                _hintIsRequired = true;
            }
            else
                _hintIsRequired = false;

            _text.text = newCaption;
            float height = _ownTransform.rect.height;

            var textPreferredSizes = _text.GetPreferredValues(newCaption);
            _textTransform.sizeDelta = new Vector2(textPreferredSizes.x, _textTransform.sizeDelta.y);
            // The old width is compared before it is overwritten, so the layout flag fires only on
            // a real change.
            if (preferredButtonWidth != _ownTransform.sizeDelta.x)
                _buttonsLayoutNeedUpdateFlag.Publish(true);
            _ownTransform.sizeDelta = new Vector2(preferredButtonWidth, height);
        }

        private void checkIfNeedToShowNewMessagesImage()
        {
            // The layout flag is raised when the wanted state differs from the current one, but
            // the marker is drawn only if _newMessagesImageShowing allows it.
            bool wantToShowImage = _lastGotMessageId.Value > _lastReadMessageId.Value;
            if (wantToShowImage != _newMessagesImage.enabled)
                _buttonsLayoutNeedUpdateFlag.Publish(true);
            _newMessagesImage.enabled = _newMessagesImageShowing && wantToShowImage;
        }

        /// <summary>
        /// Editing works on a clone, so the published original can be restored on cancel.
        /// </summary>
        public void ShowSettings()
        {
            ChatChannelSettings initialSettings = _channelSettings.Value;
            ChatChannelSettings newSettings = initialSettings.Clone();
            // Apply stores the clone in the bundle slot for this channel. Nothing, LocationRace
            // and unlisted channels store nothing, but the whole bundle is still saved as JSON
            // under the configured PlayerPrefs key.
            Action onApply = delegate
            {
                switch (_channel)
                {
                    case ChatChannel.Nothing:
                        break;
                    case ChatChannel.Common:
                        _settingsBundleValue.Value.Common = newSettings;
                        break;
                    case ChatChannel.Clan:
                        _settingsBundleValue.Value.Clan = newSettings;
                        break;
                    case ChatChannel.Trade:
                        _settingsBundleValue.Value.Trade = newSettings;
                        break;
                    case ChatChannel.Private:
                        _settingsBundleValue.Value.Private = newSettings;
                        break;
                    case ChatChannel.Race:
                        _settingsBundleValue.Value.Race = newSettings;
                        break;
                    case ChatChannel.LocationRace:
                        break;
                    case ChatChannel.System:
                        _settingsBundleValue.Value.System = newSettings;
                        break;
                    default:
                        break;
                }
                PlayerPrefs.SetString(_chatChannelsSettingsKeyValue.Value, JsonUtility.ToJson(_settingsBundleValue.Value));
                PlayerPrefs.Save();
            };

            Action onCancel = delegate
            {
                _channelSettings.Publish(initialSettings);
            };

            // Null is published before the clone, so each edit emits a different value first even
            // though the clone is the same object every time.
            Action onModified = delegate
            {
                _channelSettings.Publish(null);
                _channelSettings.Publish(newSettings);
            };

            var session = new ChatChannelSettingsEditingSession
            {
                Channel = _channel,
                Settings = newSettings,
                OriginalSettings = initialSettings,
                OnApply = onApply,
                OnModified = onModified,
                OnCancel = onCancel
            };

            _settingsEditingSession.Publish(session);
        }
    }
}
