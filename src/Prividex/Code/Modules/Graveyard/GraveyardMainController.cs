using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;
using Uis = Prividex.Code.Common.EnumsAndConstants.Uis;

namespace Prividex.Code.Modules.Graveyard
{
	/// <summary>
	/// Opens the graveyard screen when the game enters Mortuary and closes it when it leaves.
	/// </summary>
	internal class GraveyardMainController : ConvergedMonoBehaviour
	{
		private IUiManager uiManager;
		private GameObject instance;


		private void Start()
		{
			this.uiManager = this.Convergence.Ask<IUiManager>();
			this.Convergence.Ask<IGameStateChangeNotifier>().AddStateComeListener(EnumsAndConstants.GameStates.Mortuary, this.HandleStateCome);
			this.Convergence.Ask<IGameStateChangeNotifier>().AddStateGoneListener(EnumsAndConstants.GameStates.Mortuary, this.HandleStateGone);
		}

		private void HandleStateCome()
		{
			this.instance = this.uiManager.OpenArbitraryUi(Uis.UiGraveyard);
		}

		private void HandleStateGone()
		{
			// The screen may already have been closed elsewhere, so it is closed only if still
			// open.
			if (this.uiManager.IsUiInstanceOpen(this.instance))
			{
				this.uiManager.CloseUiInstance(this.instance);
			}

			this.instance = null;
		}
	}
}
