/*
 * Listens for chat context menu actions. For a clan invite or dismiss, it opens a new ClanActions
 * panel through IUiManager and passes it the action. Only the latest panel opened here is tracked,
 * and a new action closes the previous one first.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using VelroLix.Chat;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ClanActions
{
    internal class ClanActionsLaunchController : ConvergedMonoBehaviour
    {
        [SerializeField]
        private ChatContextMenuActionReactiveStatelessValue chatContextMenuActions;

        private IUiManager uiManager;

        private GameObject instance;

        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();

            // The handler is subscribed only after the UI manager is resolved, so it can always
            // use it.
            chatContextMenuActions.OnNext += HandleChatContextMenuActionTrigger;
        }

        private void HandleChatContextMenuActionTrigger(ContextMenuAction action)
        {
            switch (action.Type)
            {
                case ContextMenuActionType.ClanPlayerInvite:
                case ContextMenuActionType.ClanPlayerDismiss:
                    if (instance != null)
                    {
                        uiManager.CloseUiInstance(instance);
                    }

                    instance = uiManager.OpenArbitraryUi(Uis.ClanActions);

                    instance.GetComponent<ClanActionsInstance>().Setup(action);
                    break;

                // Every other action type, including ClanPlayerInviteConfirm, is ignored.
                default:
                    return;
            }
        }
    }
}
