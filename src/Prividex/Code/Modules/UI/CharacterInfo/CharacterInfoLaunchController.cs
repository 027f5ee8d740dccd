/*
 * Opens and closes character-info windows through IUiManager and keeps at most one tracked
 * instance. Start subscribes to UI-close events, top-panel button clicks, chat info-button clicks
 * and chat context-menu actions. The chat paths and LaunchCharacterInfo close any tracked window,
 * then open a fresh CharacterInfoFromIButton set up with the Chat invoker. The top button toggles
 * a CharacterInfoFromTopPanelButton window for the current player model's id. HandleUiClose clears
 * the reference only when a CharacterInfoFromIButton window closes.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using com.rensavik.Unity.Converged;
using UnityEngine;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.UI.Frame;
using VelroLix.Chat;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;

namespace Prividex.Code.Modules.UI.CharacterInfo
{
    internal class CharacterInfoLaunchController : ConvergedMonoBehaviour, ICharacterInfoLauncher, Common.Abstractions.UI.CharacterInfo.ICharacterInfoLauncher
    {
        [SerializeField]
        private ChatContextMenuActionReactiveStatelessValue chatContextMenuActions;

        [SerializeField]
        private IntReactiveStatelessValue chatPlayerInfoButtonClicks;

        private IUiManager uiManager;
        private GameObject instance;

        private void Start()
        {
            // The UI manager is cached for all later handlers, so none of them can run usefully
            // before Start.
            uiManager = Convergence.Ask<IUiManager>();
            uiManager.OnUiClose += HandleUiClose;

            Convergence.Ask<ITopButtonsClickNotifier>().OnPlayerInfoButtonClick += HandleTopButtonClick;
            chatPlayerInfoButtonClicks.OnNext += HandleChatPlayerInfoButtonClick;
            chatContextMenuActions.OnNext += HandleChatContextMenuActionTrigger;
        }

        private void HandleChatContextMenuActionTrigger(ContextMenuAction action)
        {
            switch (action.Type)
            {
                // Only the info action is handled; any other action type falls through and does
                // nothing.
                case ContextMenuActionType.info:
                    if (instance != null)
                    {
                        uiManager.CloseUiInstance(instance);
                    }
                    instance = uiManager.OpenArbitraryUi(Uis.CharacterInfoFromIButton);
                    // The context-menu target's Id becomes the player shown.
                    instance.GetComponent<CharacterInfoInstanceCompound>().Setup(action.Target.Id, CharacterInfoInvoker.Chat);
                    break;
            }
        }

        /// <summary>
        /// The int id from the chat click is widened to the long that Setup takes.
        /// </summary>
        private void HandleChatPlayerInfoButtonClick(int playerId)
        {
            if (instance != null)
            {
                uiManager.CloseUiInstance(instance);
            }
            instance = uiManager.OpenArbitraryUi(Uis.CharacterInfoFromIButton);
            instance.GetComponent<CharacterInfoInstanceCompound>().Setup(playerId, CharacterInfoInvoker.Chat);
        }

        private void HandleTopButtonClick()
        {
            // This acts as a toggle. If a chat-opened window is tracked, a top-button click closes
            // it instead of opening the player's own window; a second click then opens it.
            if (instance == null)
            {
                // Opens Uis.CharacterInfo, while chat and LaunchCharacterInfo open
                // Uis.CharacterInfoFromIButton; HandleUiClose clears the reference only for the
                // latter.
                instance = uiManager.OpenArbitraryUi(Uis.CharacterInfoFromTopPanelButton);
                instance.GetComponent<CharacterInfoInstanceCompound>()
                    .Setup(Convergence.Ask<IUncertainPlayerModelProvider>().GetPlayerModel().PlayerId,
                        CharacterInfoInvoker.PlayerInfoButton);
                return;
            }

            uiManager.CloseUiInstance(instance);
            // Cleared by hand here, because HandleUiClose ignores closes of the top-panel window.
            instance = null;
        }

        public void LaunchCharacterInfo(long playerId)
        {
            if(instance != null)
            {
                uiManager.CloseUiInstance(instance);
            }
            // Same close-then-open sequence as the chat paths, so repeated launches replace the
            // window rather than stack.
            instance = uiManager.OpenArbitraryUi(Uis.CharacterInfoFromIButton);
            instance.GetComponent<CharacterInfoInstanceCompound>().Setup(playerId, CharacterInfoInvoker.Chat);
        }

        private void HandleUiClose(Uis closedUi)
        {
            // When a top-panel window closes by some other route, the reference stays set. The
            // next top-button click then calls CloseUiInstance on it instead of opening a new
            // window.
            if (closedUi == Uis.CharacterInfoFromIButton)
            {
                instance = null;
            }
        }
    }
}
