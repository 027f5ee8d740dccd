/*
 * Looks up the sibling hint view on Start, hands it a tweener obtained from Convergence, and
 * forwards show and close requests to it; a null model means close.
 */
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;

using com.rensavik.Unity.Converged;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities.Hint {
	/// <summary>
	/// Unity adds the view automatically alongside this component, so GetComponent in Start should
	/// find it.
	/// </summary>
	[RequireComponent(typeof(BattleAbilityAndBuffHintView))]
	// ReSharper disable once ClassNeverInstantiated.Global
	internal class BattleAbilityAndBuffHintController : ConvergedMonoBehaviour {
		private BattleAbilityAndBuffHintView	view;

		// ReSharper disable once UnusedMember.Local
		private void Start () {
			view		= GetComponent<BattleAbilityAndBuffHintView>();
			MyAssert.IsNotNull(view, "BattleAbilityAndBuffHintController, Start, view");

			view.Tweener = Convergence.Ask<ITweener>();
		}

		internal void ShowHint (IBattleAbilobuffModel model) {
			MyAssert.IsNotNull(view, "BattleAbilityAndBuffHintController, ShowHint, view");
			view.SetModel(model);
		}

		internal void CloseHint () {
			MyAssert.IsNotNull(view, "BattleAbilityAndBuffHintController, CloseHint, view");
			view.SetModel(null);
		}
	}
}
