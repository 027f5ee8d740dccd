using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using ZenbeRix.Common.SoundSystem.SoundController;
using Prividex.Code.Common.Utils;
using VelroLix.Chat;
using VelroLix.Markup;
using VelroLix.XmlModels.ChatMessages;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;


namespace VelroLix.Chat
{

    public class ChatTextPresenter : FastUpdatableMonoBehaviour, IService
    {
        [SerializeField] private int _gapBetweenMessages = 2;
        
        [SerializeField] private RectTransform _textsHolder;
        [SerializeField] private ChatMessageListReactiveCollectionValue _messagesModel;
        [SerializeField] private ChatMessageView _messagePrefab;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private ChatChannelSettingsReactiveStatefulValue _settingsValue;
        [SerializeField] private RectTransform _viewport;
        [SerializeField] private ChatMessageLinkReactiveStatefulValue _chatMessageLinkOnMouseOver;
        [SerializeField] private ChatMessageLinkReactiveStatelessValue _chatMessageLinkOnMouseClick;
        [SerializeField] private ChatChannel _ourChannel;
        [SerializeField] private ChatChannelReactiveStatefulValue _currentChannelValue;
        [SerializeField] private IntReactiveStatefulValue _lastMessageRead;
        [SerializeField] private IntReactiveStatefulValue _lastMessageGot;
        [SerializeField] private BoolReactiveStatefulValue _chatIsMinimized;
        [SerializeField] private IntReactiveStatefulValue _clearedMessagesTime;
        [SerializeField] private StringArrayValue _ignoredTexts;
        [SerializeField] private RectTransform smilesRect;
        [SerializeField] private ConvergenceConnectorValue _convergence;
        [SerializeField] private ChatUserListReactiveCollectionValue _blackListUsers;
        
        private List<ChatMessageView> _messageViews = new List<ChatMessageView>();
        private ChatChannelSettings _currentSettings;

        private IDisposable _messagesAddCT;
        private IDisposable _messagesRemoveCT;
        private IDisposable _clearedMessagesTimeCT;
        private IDisposable _settingsCT;
        private IDisposable _channelCT;
        private IDisposable _minimizedCT;
        private const int MaxChatMessages = 50;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            if (_ourChannel == ChatChannel.System)
            {
                _messagesModel.Value.ObserveAdd().Select(indexValuePair=>indexValuePair.Value).Where(message=>message.Type==ChatMessageType.Popup).Subscribe(onPopupCome);
                _messagesModel.Value.ObserveAdd().Select(indexValuePair=>indexValuePair.Value).Where(message=>message.TypeWindow == "tutorial2").Subscribe(onTutorial2Come);
            }

            if (_messagesAddCT == null) _messagesAddCT = _messagesModel.Value.ObserveAdd().Subscribe(OnFirstTimeChatMessageAdd);
            if (_messagesRemoveCT == null) _messagesRemoveCT = _messagesModel.Value.ObserveRemove().Subscribe(onRemove);
            if (_settingsCT == null) _settingsCT = _settingsValue.ReactiveValue.Subscribe(applySettings);
            if (_minimizedCT == null) _minimizedCT = _chatIsMinimized.ReactiveValue.Subscribe(val =>
            {
                if (_currentChannelValue.Value == _ourChannel) readdMessages();
            });
            if (_channelCT == null) _channelCT = _currentChannelValue.ReactiveValue.Subscribe(channel =>
            {
                if (channel == _ourChannel) readdMessages();
            });
            if (_clearedMessagesTimeCT == null) _clearedMessagesTimeCT = _clearedMessagesTime.ReactiveValue.Subscribe(newClearedTime =>
            {
                if (_currentChannelValue.Value == _ourChannel) readdMessages();
            });
        }

        private void onPopupCome(ChatMessage obj)
        {
            Debug.Log(String.Format("Popup! {0}",obj));
        }
        private void onTutorial2Come(ChatMessage obj)
        {
            Debug.Log(String.Format("Tutorial2! {0}",obj));
        }

        public void ClearHandler()
        {
            if (_currentChannelValue.Value == _ourChannel) _clearedMessagesTime.Publish(_lastMessageRead.Value);
        }


        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            _messagesAddCT?.Dispose(); _messagesAddCT = null;
            _messagesRemoveCT?.Dispose(); _messagesRemoveCT = null;
            _settingsCT?.Dispose(); _settingsCT = null;
            _minimizedCT?.Dispose(); _minimizedCT = null;
            _channelCT?.Dispose(); _channelCT = null;
            _clearedMessagesTimeCT?.Dispose(); _clearedMessagesTimeCT = null;
        }

        private void applySettings(ChatChannelSettings settings)
        {
            if (settings == null) {
                _currentSettings = _currentSettings.Clone();
                return;
            }

            if (settings == _currentSettings) return;
            _currentSettings = settings;
            readdMessages();
        }

        private void readdMessages()
        {
            _textsHolder.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
            while (_messageViews.Count > 0)
            {
                _messageViews[0].Deinitialize();
                Destroy(_messageViews[0].gameObject);
                _messageViews.RemoveAt(0);
            }

            List<CollectionAddEvent<ChatMessage>> listMessageAddEvents=new List<CollectionAddEvent<ChatMessage>>();
            for (int i = 0; i < _messagesModel.Value.Count; i++)
            {
                if (ChatMessageCheck(new CollectionAddEvent<ChatMessage>(i,_messagesModel.Value[i])))
                {
                    listMessageAddEvents.Add(new CollectionAddEvent<ChatMessage>(i,_messagesModel.Value[i]));
                }
            }
            for (int i = 0; i < listMessageAddEvents.Count; i++)
            {
                if(_ourChannel == ChatChannel.Logs || listMessageAddEvents.Count<MaxChatMessages) {
                    ChatMessageAdd(listMessageAddEvents[i]);
                }
                else if(i>=listMessageAddEvents.Count - MaxChatMessages){
                    ChatMessageAdd(listMessageAddEvents[i]);

                }
            }
            listMessageAddEvents.Clear();
        }

        private void OnFirstTimeChatMessageAdd(CollectionAddEvent<ChatMessage> addEvent)
        {
            if (addEvent.Value.Type == ChatMessageType.Private && addEvent.Value.ToMe)
            {
                _convergence.Value.Ask<ISoundController>().PlaySound(SoundFile.Chat);
            }

            if (ChatMessageCheck(addEvent))ChatMessageAdd(addEvent);
        }
        
        private bool ChatMessageCheck(CollectionAddEvent<ChatMessage> addEvent)
        {
            var message = addEvent.Value;

            if (message.Type == ChatMessageType.Popup)
                return false;
            
            if ((message.Text.Contains("<receive_payment") ||
                message.Text.Contains("<persxml_load") ||
                message.Text.Contains("<new_items")) ||
                message.Text.Contains("<img"))
                return false;

            bool checkPassed = false;
            
            if (message.Type == ChatMessageType.Cron && !_currentSettings.InfoMessagesOn)
                return false;
            
            if (message.Type == ChatMessageType.Admin || message.Type == ChatMessageType.Cron || (message.Channel & _currentSettings.Filter) != 0 )
                checkPassed = true;

            if (_ourChannel == ChatChannel.Logs &&
                (message.Channel & ChatChannel.Logs) == 0)
                checkPassed = false;

            if (!checkPassed) return false;

            if (message.From != null)
            {
                foreach (var user in _blackListUsers.Value)
                {
                    if (message.From.Id == user.Id) return false;
                }
            }
            if (message.Type != ChatMessageType.Admin) _lastMessageGot.Publish(message.Time);

            if (_currentChannelValue.Value != _ourChannel || _chatIsMinimized.Value)
                return false;

            if (message.Time <= _clearedMessagesTime.Value) 
                return false;

            _lastMessageRead.Publish(message.Time);
            return true;
        }
        
        private void ChatMessageAdd(CollectionAddEvent<ChatMessage> addEvent)
        {
            var message = addEvent.Value;
            
            ChatMessageView newMessageView = _messagePrefab.InstantiateUnder<ChatMessageView>(_textsHolder, true);
                
            newMessageView.Initialize(_messageViews.Count == 0? 0 : _messageViews[_messageViews.Count-1].Y - _messageViews[_messageViews.Count-1].Height - _gapBetweenMessages,
                _textsHolder.rect.width, message,_currentSettings);
                    
            _messageViews.Add(newMessageView);

            newMessageView.RectTransform.offsetMin=new Vector2(0,0);
            newMessageView.RectTransform.offsetMax=new Vector2(0,newMessageView.Y);
            
            newMessageView.RectTransform.sizeDelta = new Vector2(newMessageView.RectTransform.sizeDelta.x, newMessageView.Height);
            _textsHolder.sizeDelta = new Vector2(_textsHolder.sizeDelta.x, -newMessageView.Y + newMessageView.Height);

            _scrollRect.normalizedPosition = new Vector2(0f,0f);
        }

        private void onRemove(CollectionRemoveEvent<ChatMessage> removeEvent)
        {
            readdMessages();
        }
        
        protected override void FastUpdate()
        {
            if (_ourChannel != _currentChannelValue.Value) return;
            if (!RectTransformUtility.RectangleContainsScreenPoint(_viewport,Input.mousePosition,Camera.main))
            {
                if (_chatMessageLinkOnMouseOver.Value != null)
                {
                    _chatMessageLinkOnMouseOver.Publish(null);
                }
                return;
            }
            
            if (RectTransformUtility.RectangleContainsScreenPoint(smilesRect,Input.mousePosition,Camera.main))
            {
                return;
            }
            
            MarkupLinkBase link = null;
            for (int i = 0; i < _messageViews.Count; i++)
            {
                var chatMessageView = _messageViews[i];
                var foundLinkIndex = TMP_TextUtilities.FindIntersectingLink(chatMessageView.Text,Input.mousePosition,Camera.main);
                if (foundLinkIndex < 0) continue;
                
                link = chatMessageView[foundLinkIndex];
                _chatMessageLinkOnMouseOver.Publish(link);
                if (Input.GetMouseButtonUp(0))
                    _chatMessageLinkOnMouseClick.Publish(link);
                break;
            }
            
            if (link==null)
            {
                _chatMessageLinkOnMouseOver.Publish(link);
            }
        }

        public void UpdateOnRectResize()
        {
            for (int i = 0; i < _messageViews.Count; i++)
            {
                var chatMessageView = _messageViews[i];
                chatMessageView.UpdateOnRectResize(i == 0? 0 : _messageViews[i-1].Y - _messageViews[i-1].Height - _gapBetweenMessages,
                    _textsHolder.rect.width);
                chatMessageView.RectTransform.offsetMin=new Vector2(0,0);
                chatMessageView.RectTransform.offsetMax=new Vector2(0,chatMessageView.Y);
            
                chatMessageView.RectTransform.sizeDelta = new Vector2(chatMessageView.RectTransform.sizeDelta.x, chatMessageView.Height);
                _textsHolder.sizeDelta = new Vector2(_textsHolder.sizeDelta.x, -chatMessageView.Y + chatMessageView.Height);
            }

            _scrollRect.normalizedPosition = new Vector2(0f,0f);
        }
    }
}

namespace VelroLix.Chat
{
    public class ContextMenuActionsProcessor : MonoBehaviour
    {
        [SerializeField] private ChatContextMenuActionReactiveStatelessValue _chatContextMenuActions;

        private void Start()
        {
            _chatContextMenuActions.ReactiveValue.Where(a => a.Type == ContextMenuActionType.CopyToClipboard).Subscribe(a =>
            {
                #if UNITY_WEBGL
                Clipboard.Copy(a.Target.Nick);
                #endif
                GUIUtility.systemCopyBuffer = a.Target.Nick;
            });
        }
    }
}

namespace VelroLix.Chat
{
    public class FromChatUser
    {
        public readonly int Id;
        public readonly string Nick;
        public readonly int RaceId;
        public readonly int Rank;
        public readonly int Clan;
        public readonly string Avatar;
        public readonly string ShortActionList;

        public override string ToString() => $"FromChatUser {{Id: {Id}, Nick: {Nick}, RaceId: {RaceId}, Rank: {Rank}, Clan: {Clan}, Avatar: {Avatar}, ShortActionList: {ShortActionList}}}";

        public FromChatUser(From from)
        {
            Id = from.Id.ToInt32();
            Nick = from.Nick;
            RaceId = from.Race_id.ToInt32();
            Rank = from.Rank.ToInt32();
            Clan = from.Cln.ToInt32();
            Avatar = from.Avatar;
            ShortActionList = from.Short_action_list;
        }
    }

    public struct ToChatUser
    {
        public readonly int Id;
        public readonly string Nick;
        public readonly int RaceId;

        public ToChatUser(XmlModels.ChatMessages.User user)
        {
            Id = user.Id.ToInt32();
            Nick = user.Nick;
            RaceId = user.Race_id.ToInt32();
        }

        public override string ToString() => $"ToChatUser {{Id: {Id}, Nick: {Nick}, RaceId: {RaceId}}}";
    }
}

namespace VelroLix.Chat
{
    [CreateAssetMenu(fileName = "JsActionReactiveStatelessValue", menuName = "TMagic/Values/Reactive Stateless/JsActionReactiveStatelessValue", order = 0)]
    class JsActionReactiveStatelessValue : ReactiveStatelessValueBase<JsActionMarkupEvent>
    {
    }
}

namespace VelroLix.Chat
{
    public class TabsController : FastUpdatableMonoBehaviour
    {
        [SerializeField] private float _overlapWidth = 10.0f;
        [SerializeField] private List<ChatTab> _tabs;

        [SerializeField] private Sprite _activeButtonBg, _inactiveButtonBg;

        [SerializeField] private GameObject[] _correspondingViews;

        [SerializeField] private ChatChannelReactiveStatefulValue _chatChannel;
        [SerializeField] private ChatChannelReactiveStatelessValue _chatChannelWanted;
        [SerializeField] private BoolValue _buttonsLayoutNeedUpdateFlag;
        [SerializeField] private BoolReactiveStatefulValue _canWriteInClan;

        [SerializeField] private IntReactiveStatefulValue _lastCommonMessageRead,_lastTradeMessageRead,_lastClanMessageRead,
            _lastPrivateMessageRead,_lastRaceMessageRead,_lastSystemMessageRead,_lastLogsMessageRead;
        [SerializeField] private IntReactiveStatefulValue _lastCommonMessageGot,_lastTradeMessageGot,_lastClanMessageGot,
            _lastPrivateMessageGot,_lastRaceMessageGot,_lastSystemMessageGot,_lastLogsMessageGot;
        [SerializeField] private ChatInputFieldController _inputFieldController;
        [SerializeField] private RectTransform _view;

        private ChatTab clanTab;
        private int clanTabIndex;
        
        private void Start()
        {
            OnResize(_view.sizeDelta);
            arrangeButtons();
            _chatChannelWanted.ReactiveValue.Subscribe(wantedChannel =>
            {
                for (int i = 0; i < _tabs.Count; i++) _tabs[i].IsActive = _tabs[i].Channel == wantedChannel;
                arrangeButtons();
            });

            clanTab = _tabs.Find(t => t.Channel == ChatChannel.Clan);
            clanTabIndex = _tabs.IndexOf(clanTab);
            
            _canWriteInClan.ReactiveValue.Subscribe(UpdateClanTab);
        }

        protected override void FastUpdate()
        {
            if (_buttonsLayoutNeedUpdateFlag.Value) {
                arrangeButtons();
                _buttonsLayoutNeedUpdateFlag.Publish(false);
            }
        }

        private void arrangeButtons()
        {
            ChatTab tabToShow = null;

            var posX = 0.0f;

            for (var i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Button.transform.SetSiblingIndex(_tabs.Count-i-1);
                if (_tabs[i].IsActive)
                {
                    tabToShow = _tabs[i];

                    _tabs[i].Button.GetComponent<Image>().sprite = _activeButtonBg;

                    switch (tabToShow.Channel)
                    {
                        case ChatChannel.Common:
                            _lastCommonMessageRead.Publish(_lastCommonMessageGot.Value);
                            break;
                        case ChatChannel.Trade:
                            _lastTradeMessageRead.Publish(_lastTradeMessageGot.Value);
                            break;
                        case ChatChannel.Clan:
                            _lastClanMessageRead.Publish(_lastClanMessageGot.Value);
                            break;
                        case ChatChannel.Private:
                            _lastPrivateMessageRead.Publish(_lastPrivateMessageGot.Value);
                            break;
                        case ChatChannel.Race:
                            _lastRaceMessageRead.Publish(_lastRaceMessageGot.Value);
                            break;
                        case ChatChannel.System:
                            _lastSystemMessageRead.Publish(_lastSystemMessageGot.Value);
                            break;
                    }
                } 
                else _tabs[i].Button.GetComponent<Image>().sprite = _inactiveButtonBg;
                _correspondingViews[_tabs[i].ButtonIndex].SetActive(_tabs[i].IsActive);
                
                _tabs[i].Button.GetComponent<ChatTabButtonPresenterBase>().UpdateTextAndButtonWidth();
                RectTransform rectTransform = _tabs[i].Button.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(posX, 0);
                posX += rectTransform.rect.width - _overlapWidth;
            }

            if (tabToShow != null)
            {
                tabToShow.Button.transform.SetAsLastSibling();
                _chatChannel.Publish(tabToShow.Channel);
            }
        }

        private void UpdateClanTab(bool value)
        {
            if (value)
            {
                if (_tabs.IndexOf(clanTab) < 0)
                {
                    _tabs.Insert(clanTabIndex, clanTab);
                    clanTab.Button.SetActive(true);
                }
            }
            else
            {
                if (_tabs.IndexOf(clanTab) >= 0)
                {
                    _tabs.Remove(clanTab);
                    clanTab.Button.SetActive(false);
                }
            }
        }
        
        public void OnResize(Vector2 newSize)
        {
            float totalTabsWidth = 0f;
            for (var i = 0; i < _tabs.Count; i++)
                totalTabsWidth+=_tabs[i].Button.GetComponent<ChatTabButtonPresenterBase>().GetPreferredButtonWidth(null);

            float viewWidth = newSize.x;
            float summaryCoefficient = totalTabsWidth / viewWidth;
            
            for (var i = 0; i < _tabs.Count; i++)
                _tabs[i].Button.GetComponent<ChatTabButtonPresenterBase>()
                    .SetMaximumButtonWidth(_tabs[i].Button.GetComponent<ChatTabButtonPresenterBase>().GetPreferredButtonWidth(null) / summaryCoefficient);
        }
    }
}

namespace VelroLix.Chat
{
    public class Url
    {
        public readonly string Value;
        public readonly int Top;
        public readonly int HorizontalCenter;

        public Url(XmlModels.ChatMessages.Url url)
        {
            Value = url.Value;
            Top = url.Top.ToInt32();
            HorizontalCenter = url.HorizontalCenter.ToInt32();
        }

        public override string ToString() => $"Url {{Value = {Value}, Top = {Top}, HorizontalCenter = {HorizontalCenter}}}";
    }
}

namespace VelroLix.Chat
{
    [Serializable]
    public class ChatChannelSettings
    {
        public static readonly int DefaultFontSize = 14;

        public ChatChannel Filter;
        public int FontSize;
        public bool InfoMessagesOn;


        public ChatChannelSettings() { }

        public ChatChannelSettings(ChatChannelSettings prototype)
        {
            initialize(prototype.Filter, prototype.FontSize, prototype.InfoMessagesOn);
        }
        
        public ChatChannelSettings(ChatChannel filter, int fontSize, bool infoMessagesOn)
        {
            initialize(filter, fontSize, infoMessagesOn);
        }

        private void initialize(ChatChannel filter, int fontSize, bool infoMessagesOn)
        {
            Filter = filter;
            FontSize = fontSize;
            InfoMessagesOn = infoMessagesOn;
        }

        public override bool Equals(object obj)
        {
            var settings = obj as ChatChannelSettings;
            return settings != null &&
                   Filter == settings.Filter &&
                   FontSize == settings.FontSize &&
                   InfoMessagesOn == settings.InfoMessagesOn;
        }

        public override int GetHashCode()
        {
            var hashCode = -1672490279;
            hashCode = hashCode * -1521134295 + Filter.GetHashCode();
            hashCode = hashCode * -1521134295 + FontSize.GetHashCode();
            hashCode = hashCode * -1521134295 + InfoMessagesOn.GetHashCode();
            return hashCode;
        }
        
        public ChatChannelSettings Clone() => new ChatChannelSettings(this);
    }

    public class ChatChannelSettingsEditingSession
    {
        public ChatChannel Channel;
        public ChatChannelSettings OriginalSettings;
        public ChatChannelSettings Settings;
        public Action OnApply;
        public Action OnModified;
        public Action OnCancel;

        public override bool Equals(object obj)
        {
            var session = obj as ChatChannelSettingsEditingSession;
            return session != null &&
                   Channel == session.Channel &&
                   EqualityComparer<ChatChannelSettings>.Default.Equals(OriginalSettings, session.OriginalSettings) &&
                   EqualityComparer<ChatChannelSettings>.Default.Equals(Settings, session.Settings) &&
                   EqualityComparer<Action>.Default.Equals(OnApply, session.OnApply) &&
                   EqualityComparer<Action>.Default.Equals(OnModified, session.OnModified) &&
                   EqualityComparer<Action>.Default.Equals(OnCancel, session.OnCancel);
        }
    }

    [CreateAssetMenu(fileName = "ChatChannelSettingsEditingSessionReactiveStatelessValue", menuName = "TMagic/Values/Reactive Stateless/ChatChannelSettingsEditingSessionReactiveStatelessValue", order = 0)]
    public class ChatChannelSettingsEditingSessionReactiveStatelessValue : ReactiveStatelessValueBase<ChatChannelSettingsEditingSession>
    {
    }
}
