/*
 * Opens the marriage form from the chat context menu. On Start it subscribes to the context-menu
 * action stream. For each Marriage action it closes any open Marriage UI, opens a fresh one from
 * the prefab, and passes the target's nick to Setup.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using VelroLix.Chat;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Marriage
{
    internal class MarriageLaunchController : ConvergedMonoBehaviour
    {
        [SerializeField] private ChatContextMenuActionReactiveStatelessValue chatContextMenuActions;
        [SerializeField] private MarriageUIMark marriageUIPrefab;
    
        private IUiManager uiManager;

        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
            chatContextMenuActions.OnNext += HandleChatContextMenuActionTrigger;
        }

        private void HandleChatContextMenuActionTrigger(ContextMenuAction action)
        {
            if (action.Type != ContextMenuActionType.Marriage) return;
            // Closing first means a repeated action replaces the existing form instead of adding a
            // second one.
            uiManager.CloseUiInstancesByType(Management.Abstractions.Uis.Marriage);
            MarriageUIMark instance = uiManager.OpenUiByPrefab(marriageUIPrefab);
            instance.Instance.Setup(action.Target.Nick);
        }
    }
}
