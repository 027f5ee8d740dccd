using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UniRx;
using UnityEngine;
using VelroLix.Chat;
using ZenbeRix.Common.PublicAccess;
using ZenbeRix.Popups.Drop;
using ZenbeRix.Popups.Lottery.Scripts;

namespace ZenbeRix.Popups.HTML.Scripts
{
    /// <summary>
    /// Shows the chat's popup messages one at a time: a "lottery" window type opens the lottery popup, "drop" the
    /// drop popup, any other the HTML popup (its decor by the window type). Hide closes the one shown and shows the
    /// next in the queue.
    /// </summary>
    public class HTMLPopupStarter : ConvergedMonoBehaviour, IHTMLPopupStarter
    {
        [SerializeField] private ChatMessageListReactiveCollectionValue messages;

        private readonly Queue<ChatMessage> queue = new Queue<ChatMessage>();
        private GameObject shown;

        public bool HasPopupsInQueue => queue.Count > 0;

        private void Start()
        {
            messages.Value.ObserveAdd().Select(add => add.Value).Where(message => message.Type == ChatMessageType.Popup).Subscribe(message =>
            {
                queue.Enqueue(message);
                if (shown == null) ShowNext();
            });
        }

        public void Hide()
        {
            if (shown != null) Convergence.Ask<IUiManager>().CloseUiInstance(shown);
            shown = null;
            if (HasPopupsInQueue) ShowNext();
        }

        private void ShowNext()
        {
            var message = queue.Dequeue();
            var uiManager = Convergence.Ask<IUiManager>();
            switch (message.TypeWindow)
            {
                case "lottery":
                    shown = uiManager.OpenArbitraryUi(Uis.LotteryPopup);
                    shown.GetComponentInChildren<LotteryPopupCompound>(true).Data = message;
                    break;
                case "drop":
                    shown = uiManager.OpenArbitraryUi(Uis.DropPopup);
                    shown.GetComponentInChildren<DropPopupWindowCompound>(true).Data = message;
                    break;
                default:
                    shown = uiManager.OpenArbitraryUi(Uis.HTMLPopup);
                    var popup = shown.GetComponentInChildren<HTMLPopupCompound>(true);
                    popup.Data = message;
                    popup.Type = Enum.TryParse(message.TypeWindow, true, out HTMLPopupType type) ? type : HTMLPopupType.Unset;
                    break;
            }
        }
    }
}
