/*
 * Opens the write-letter view of the mail window, for a named receiver. It can open a new main
 * mail window through the UI manager, or reuse the window component already registered with
 * Convergence. It also listens to chat context-menu actions, and a sendMail action opens a new
 * window addressed to that action's target nick.
 */
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using VelroLix.Chat;
using UniRx;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
    public class MailWriteLetterStarter : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IMailWriteLetterStarter
    {
        public GameObject Inventory
        {
            get; set;
        }

        private IUiManager uiManager;
        /// <summary>
        /// Holds the most recently opened main mail window.
        /// </summary>
        private GameObject WriteLetter;

        [SerializeField]
        private ChatContextMenuActionReactiveStatelessValue chatMenuActionsController;
        
        void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();

            // Only sendMail actions get through, and AddTo ends the subscription when this
            // component is destroyed.
            chatMenuActionsController.ReactiveValue
                .Where(a => a.Type == VelroLix.Chat.ContextMenuActionType.sendMail)
                .Subscribe(onContextMenuAction)
                .AddTo(this);
        }

        /// <summary>
        /// When isNew is false, a MailMainWindowCompound must already be available from
        /// Convergence. The default empty receiver leaves the address unset.
        /// </summary>
        public void Show(bool isNew, string receiver = "")
        {
            if (isNew)
            {
                WriteLetter = uiManager.OpenArbitraryUi(Uis.MailMainWindow);

                WriteLetter
                    .GetComponent<MailMainWindowCompound>()
                    .ShowWriteLetterWindow(receiver);
            }
            else
                Convergence.Ask<MailMainWindowCompound>().ShowWriteLetterWindow(receiver);
        }

        private void onContextMenuAction(ContextMenuAction action)
        {
            // Always opens a fresh window and fills in the chat target's nick.
            Show(true, action.Target.Nick);
        }
    }
}
