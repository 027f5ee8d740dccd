/*
 * Opens the graveyard UI whenever the game state becomes Mortuary and closes that instance when
 * the state leaves it, using listeners registered in Start and removed in OnDestroy.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;
using Uis = Prividex.Code.Common.EnumsAndConstants.Uis;

namespace Prividex.Code.Modules.Graveyard
{
	internal class GraveyardMainController : ConvergedMonoBehaviour
	{
		private IUiManager uiManager;
		private GameObject instance;
		private IGameStateChangeNotifier gameStateChangeNotifier;


		private void Start()
		{
			this.uiManager = this.Convergence.Ask<IUiManager>();
			this.gameStateChangeNotifier = this.Convergence.Ask<IGameStateChangeNotifier>();
			this.gameStateChangeNotifier.AddStateComeListener(EnumsAndConstants.GameStates.Mortuary, this.HandleStateCome);
			this.gameStateChangeNotifier.AddStateGoneListener(EnumsAndConstants.GameStates.Mortuary, this.HandleStateGone);
		}

		protected override void OnDestroy()
		{
			// Null-conditional because Start may not have run, which would leave the notifier
			// unset.
			this.gameStateChangeNotifier?.RemoveStateComeListener(EnumsAndConstants.GameStates.Mortuary, this.HandleStateCome);
			this.gameStateChangeNotifier?.RemoveStateGoneListener(EnumsAndConstants.GameStates.Mortuary, this.HandleStateGone);
			base.OnDestroy();
		}

		private void HandleStateCome()
		{
			this.instance = this.uiManager.OpenArbitraryUi(Uis.UiGraveyard);
		}

		private void HandleStateGone()
		{
			// The instance may already be closed, or be null if the state was left without being
			// entered here; the reference is cleared either way.
			if (this.uiManager.IsUiInstanceOpen(this.instance))
			{
				this.uiManager.CloseUiInstance(this.instance);
			}

			this.instance = null;
		}
	}
}
