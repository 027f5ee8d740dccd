/*
 * Opens the training window when the game enters the evolution training battle state. It also asks
 * the game to recheck its state when a chat markup action carries the "js_locFrame()" parameter.
 * Start registers both listeners. OnDestroy removes the state listener, and AddTo ties the chat
 * subscription to this object's lifetime.
 */
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix.Markup;

namespace Prividex.Code.Modules.UI.Training
{
	using com.rensavik.Unity.Converged;
	using Prividex.Code.Common.EnumsAndConstants;
	using UniRx;
	using VelroLix.Chat.Interfaces;
	using UnityEngine;
	
	internal class TrainingLaunchController : ConvergedMonoBehaviour
	{
		[SerializeField] private JsActionReactiveValueSubscriberInterfaceInterfaceContainer chatJsActions;

		private IUiManager uiManager;
		private IGameStateChangeNotifier stateChangeNotifier;

		private void Start()
		{
			uiManager = Convergence.Ask<IUiManager>();
			stateChangeNotifier = Convergence.Ask<IGameStateChangeNotifier>();
			stateChangeNotifier.AddStateComeListener(GameStates.EvolutionTrainingBattle, HandleStateCome);
			chatJsActions.Interface.ReactiveValue.Subscribe(OnJsAction).AddTo(this);
		}

		protected override void OnDestroy()
		{
			// The null-conditional covers destruction before Start has run, when the notifier was
			// never resolved.
			stateChangeNotifier?.RemoveStateComeListener(GameStates.EvolutionTrainingBattle, HandleStateCome);
			base.OnDestroy();
		}

		private void OnJsAction(JsActionMarkupEvent eventData)
		{
			foreach (var param in eventData.Parameters)
			{
				if (param == "js_locFrame()")
				{
					var gameStateChangeChecker = Convergence.Ask<IGameStateChangeChecker>();
					gameStateChangeChecker.CheckGameStateChange();
					// Stops after the first match, so repeated parameters in one event trigger
					// only one state check.
					break;
				}
			}
		}
		
		private void HandleStateCome()
		{
			uiManager.OpenArbitraryUi(Uis.TrainingWindow);
		}
	}
}
