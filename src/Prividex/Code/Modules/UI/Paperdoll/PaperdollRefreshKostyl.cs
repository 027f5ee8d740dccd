/*
 * Answers the refresh-paperdoll chat command by closing every open paperdoll instance and opening
 * a new one, whose Start then reloads the player model and items.
 */
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using Uis = Prividex.Code.Modules.UI.Management.Abstractions.Uis;

namespace Prividex.Code.Modules.UI.Paperdoll {
	internal class PaperdollRefreshKostyl : MonoBehaviour, IRefreshPaperdollChatCommandResponder {
		private void Awake() {
			MainConvergence.Register(this);
		}

		private void OnDestroy() {
			MainConvergence.Unregister(this);
		}

		public void RespondToRefreshPaperdollChatCommand() {
			IUiManager uiManager = MainConvergence.Ask<IUiManager>();
			// Closing comes first, so the newly opened instance is not among those closed.
			uiManager.CloseUiInstancesByType(Uis.Paperdoll);
			uiManager.OpenArbitraryUi(Uis.Paperdoll);
		}
	}
}
