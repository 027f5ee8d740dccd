/*
 * Runs a settings button that follows the selected chat channel. On each channel change it picks
 * the matching tab presenter and hides its own GameObject when there is none; a click forwards to
 * that presenter's ShowSettings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace VelroLix.Chat
{
    public class ChatSettingButtonChatSeletor : MonoBehaviour
    {
        [SerializeField] 
        private ChatChannelReactiveStatefulValue chat;
        
        [SerializeField]
        private List<ChatMessagingTabButtonPresenter> presenters;
        
        [SerializeField]
        private RectTransform chatInputFieldRectTransform;
        
        private ChatMessagingTabButtonPresenter currentChatChannel;
        
        void Start()
        {
            var button = gameObject.GetComponent<UnityEngine.UI.Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(ShowSettingWindow);
            
            chat.ReactiveValue.Subscribe(OnChatChannelChanged);
        }

        /// <summary>
        /// The list is read by position, so it must hold the presenters for Common, Clan, Trade,
        /// Private, Race and System at indices 0 to 5. Logs clears the choice, and any other
        /// channel keeps the previous one.
        /// </summary>
        void OnChatChannelChanged(ChatChannel value)
        {            
            switch (value)
            {
                case ChatChannel.Common:
                    currentChatChannel = presenters[0];
                    break;
                case ChatChannel.Clan:
                    currentChatChannel = presenters[1];
                    break;
                case ChatChannel.Trade:
                    currentChatChannel = presenters[2];
                    break;
                case ChatChannel.Private:
                    currentChatChannel = presenters[3];
                    break;
                case ChatChannel.Race:
                    currentChatChannel = presenters[4];
                    break;
                case ChatChannel.System:
                    currentChatChannel = presenters[5];
                    break;
                case ChatChannel.Logs:
                    currentChatChannel = null;
                    break;
            }

            // While hidden for Logs the button cannot be clicked, and ShowSettingWindow also
            // checks for null.
            gameObject.SetActive(currentChatChannel != null);
        }

        void ShowSettingWindow()
        {
            if (currentChatChannel != null)
            {
                currentChatChannel.ShowSettings();
            }
        }
    }
}
