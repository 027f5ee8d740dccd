/*
 * Drives the settings dialog for one chat channel: each editing session the model emits is shown
 * in the view, and the dialog's controls write back into that session's settings. onNewSession
 * cancels any session still open and fills the caption, channel toggles, font size wheel and
 * info-messages toggle. subscribe then attaches handlers that update session.Settings, call
 * OnModified and enable Apply only while Settings differ from OriginalSettings. Apply, Close and
 * minimizing the chat each dispose the handlers through unsibscribe, call OnApply or OnCancel, and
 * hide the view. _currentSession is the shared state that tells whether a dialog is open.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using System;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Chat {
    public class ChatChannelSettingsPresenter : ConvergedMonoBehaviour {

        [SerializeField]
        private ChatChannelSettingsEditingSessionReactiveStatelessValue _model;

        [SerializeField]
        private GameObject _view;
        [SerializeField]
        private TextMeshProUGUI _captionText;
        [SerializeField]
        private Toggle[] _channelToggles;
        [SerializeField]
        private IntegerWheel _fontSizeWheel;
        [SerializeField]
        private Toggle _infoMessagesToggle;
        [SerializeField]
        private UnityEngine.UI.Button _applyButton;
        [SerializeField]
        private UnityEngine.UI.Button _closeButton;
        [SerializeField]
        private BoolReactiveStatefulValue _chatIsMinimized;
        [SerializeField]
        private WindowsJuggler _windowsJuggler;

        /// <summary>
        /// Session being edited; null while the dialog is closed, which makes the minimize handler
        /// ignore events and lets onNewSession skip cancelling.
        /// </summary>
        private ChatChannelSettingsEditingSession _currentSession;

        /// <summary>
        /// Subscriptions held for the open session so unsibscribe can dispose them; _toggleCTs is
        /// indexed by toggle slot, not by channel.
        /// </summary>
        private IDisposable _fontSizeWheelCt;
        private IDisposable _infoMessagesToggleCt;
        private IDisposable _applyButtonCt;
        private IDisposable _closeButtonCt;
        private IDisposable _chatIsMinimizedCt;
        private IDisposable[] _toggleCTs;

        /// <summary>
        /// Anchored positions captured once in Start; slot j is where the j-th visible channel
        /// toggle is placed.
        /// </summary>
        private Vector2[] _togglesPositions;

        /// <summary>
        /// The positions and the subscription array are sized and filled before subscribing to the
        /// model, because onNewSession and subscribe index into both.
        /// </summary>
        void Start() {
            _togglesPositions = new Vector2[_channelToggles.Length];
            for(int i = 0; i<_togglesPositions.Length; i++) {
                _togglesPositions[i] = _channelToggles[i].GetComponent<RectTransform>().anchoredPosition;
            }
            _toggleCTs = new IDisposable[_channelToggles.Length];

            _model.ReactiveValue.Subscribe(onNewSession);
        }

        /// <summary>
        /// Maps a channel to its localized display name; any channel outside the listed cases
        /// throws ApplicationException.
        /// </summary>
        private string getChannelName(ChatChannel channel) {
            var rawLocDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
            switch(channel) {
                case ChatChannel.Common:
                    return rawLocDataProvider.GetLocalizedString("Chat.public_channel");
                case ChatChannel.Clan:
                    return rawLocDataProvider.GetLocalizedString("Chat.clan_channel");
                case ChatChannel.Trade:
                    return rawLocDataProvider.GetLocalizedString("Chat.trade_channel");
                case ChatChannel.Private:
                    return rawLocDataProvider.GetLocalizedString("Chat.private_channel");
                case ChatChannel.Race:
                    return rawLocDataProvider.GetLocalizedString("Chat.race_channel");
                case ChatChannel.System:
                    return rawLocDataProvider.GetLocalizedString("Chat.system_channel");
                case ChatChannel.Logs:
                    return rawLocDataProvider.GetLocalizedString("Chat.battlelog_channel");
            }
            throw new ApplicationException("{0}: name of {1} wanted.".Fmt(nameof(ChatChannelSettingsPresenter), channel));
        }

        /// <summary>
        /// Inverse of getChannelByIndex, giving the slot order Common, Trade, Clan, Private, Race,
        /// System, Logs.
        /// </summary>
        private int getIndexByChannel(ChatChannel channel) {
            switch(channel) {
                case ChatChannel.Common:
                    return 0;
                case ChatChannel.Trade:
                    return 1;
                case ChatChannel.Clan:
                    return 2;
                case ChatChannel.Private:
                    return 3;
                case ChatChannel.Race:
                    return 4;
                case ChatChannel.System:
                    return 5;
                case ChatChannel.Logs:
                    return 6;
            }
            throw new ApplicationException("{0}: index of {1} wanted.".Fmt(nameof(ChatChannelSettingsPresenter), channel));
        }

        /// <summary>
        /// Index order walked by the toggle loops; any index outside 0 to 6 throws
        /// ApplicationException.
        /// </summary>
        private ChatChannel getChannelByIndex(int index) {
            switch(index) {
                case 0:
                    return ChatChannel.Common;
                case 1:
                    return ChatChannel.Trade;
                case 2:
                    return ChatChannel.Clan;
                case 3:
                    return ChatChannel.Private;
                case 4:
                    return ChatChannel.Race;
                case 5:
                    return ChatChannel.System;
                case 6:
                    return ChatChannel.Logs;
            }
            throw new ApplicationException("{0}: channel of index {1} wanted.".Fmt(nameof(ChatChannelSettingsPresenter), index));
        }

        private void onNewSession(ChatChannelSettingsEditingSession newSession) {
            // Apply stays disabled until an edit makes Settings differ from OriginalSettings.
            _applyButton.interactable = false;

            // A session still open is cancelled before the new one replaces it, and its handlers
            // are disposed first so they no longer write into the old settings.
            if(_currentSession != null) {
                unsibscribe();
                _currentSession.OnCancel?.Invoke();
            }

            _currentSession = newSession;

            _captionText.text = Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("Chat.chanel_setting") + " \"" + getChannelName(newSession.Channel) + "\"";

            // Every toggle is hidden first so slots not filled below stay hidden.
            for(int i = 0; i<_channelToggles.Length; i++) {
                _channelToggles[i].gameObject.SetActive(false);
            }

            // j counts filled toggle slots while i walks channel indexes 0 to 5, skipping the
            // session's own channel so the list closes up. Example: editing Trade (index 1) puts
            // Common in slot 0, Clan in slot 1 and Private in slot 2.
            int j = 0;
            for(int i = 0; i<6; i++) {
                var currentChannel = getChannelByIndex(i);
                if(newSession.Channel == currentChannel) continue;
                var currentToggle = _channelToggles[j];
                currentToggle.GetComponent<RectTransform>().anchoredPosition = _togglesPositions[j++];
                currentToggle.gameObject.SetActive(true);
                // Filter is tested as a bit set: the toggle is on when the channel's bit is set.
                currentToggle.isOn = (newSession.Settings.Filter & currentChannel) != 0;
                currentToggle.GetComponentInChildren<TextMeshProUGUI>().text = getChannelName(currentChannel);
            }

            _fontSizeWheel.Value = newSession.Settings.FontSize;
            // The toggle shows the inverse of InfoMessagesOn, so on means info messages are off;
            // the handler in subscribe inverts it back.
            _infoMessagesToggle.isOn = !newSession.Settings.InfoMessagesOn;

            subscribe(newSession);

            _view.SetActive(true);
            _windowsJuggler.SetFocused(this.GetComponent<IFocusableWindow>());
        }

        /// <summary>
        /// Handlers close over session, so every edit, Apply or Close acts on the session passed
        /// here; the same i and j walk as onNewSession keeps each toggle matched to the channel it
        /// was labelled with.
        /// </summary>
        private void subscribe(ChatChannelSettingsEditingSession session) {

            int j = 0;
            for(int i = 0; i<6; i++) {
                var currentChannel = getChannelByIndex(i);
                if(session.Channel == currentChannel) continue;
                var currentToggle = _channelToggles[j];
                // Skip(1) drops the value UniRx emits on subscribing, so only user changes count.
                // The handler ignores val and flips the channel's bit: a set bit is cleared, a
                // clear bit is set.
                _toggleCTs[j] = _channelToggles[j].OnValueChangedAsObservable().Skip(1).Subscribe(val => {
                    session.Settings.Filter = (session.Settings.Filter & currentChannel) == 0 ? session.Settings.Filter | currentChannel : session.Settings.Filter & ~currentChannel;
                    session.OnModified?.Invoke();
                    _applyButton.interactable = !session.OriginalSettings.Equals(session.Settings);
                });
                j++;
            }

            _fontSizeWheelCt = _fontSizeWheel.ReactiveValue.Subscribe(val => {
                // The wheel value is clamped to 1 through 32 before storing, so 40 is saved as 32
                // and 0 as 1; the wheel itself keeps the unclamped value.
                val = Mathf.Clamp(val, 1, 32);
                session.Settings.FontSize = val;
                session.OnModified?.Invoke();
                _applyButton.interactable = !session.OriginalSettings.Equals(session.Settings);
            });

            _infoMessagesToggleCt = _infoMessagesToggle.OnValueChangedAsObservable().Skip(1).Subscribe(val => {
                session.Settings.InfoMessagesOn = !val;
                session.OnModified?.Invoke();
                _applyButton.interactable = !session.OriginalSettings.Equals(session.Settings);
            });

            // Handlers are disposed before OnApply runs, then close clears _currentSession and
            // hides the view.
            _applyButtonCt = _applyButton.OnClickAsObservable().Subscribe(_ => {
                unsibscribe();

                session.OnApply();

                close();
            });

            _closeButtonCt = _closeButton.OnClickAsObservable().Subscribe(_ => {
                unsibscribe();

                session.OnCancel();

                close();
            });

            // Where passes only true, so only minimizing the chat cancels the session; the null
            // check returns early when no dialog is open.
            _chatIsMinimizedCt = _chatIsMinimized.ReactiveValue.Where(val => val).Subscribe(val => {
                if(_currentSession == null) return;
                unsibscribe();

                session.OnCancel();

                close();
            });
        }

        /// <summary>
        /// Clearing _currentSession keeps the next onNewSession from cancelling a session already
        /// applied or cancelled.
        /// </summary>
        private void close() {
            _currentSession = null;
            _view.SetActive(false);
        }

        /// <summary>
        /// Disposes each held subscription and nulls its field; disposing the minimize subscription
        /// from inside its own handler stops later minimize events.
        /// </summary>
        private void unsibscribe() {
            for(int i = 0; i<_toggleCTs.Length; i++) {
                _toggleCTs[i]?.Dispose();
                _toggleCTs[i] = null;
            }

            _fontSizeWheelCt?.Dispose();
            _fontSizeWheelCt = null;

            _infoMessagesToggleCt.Dispose();
            _infoMessagesToggleCt = null;

            _applyButtonCt.Dispose();
            _applyButtonCt = null;

            _closeButtonCt.Dispose();
            _closeButtonCt = null;

            _chatIsMinimizedCt.Dispose();
            _chatIsMinimizedCt = null;
        }
    }
}
