/*
 * Hands the base validation routine a check that the previous and view global coordinates are
 * equal, with done as the action to run.
 */
using UnityEngine;


namespace VelroLix {
	public class WiatForView : ReloadCheckingStateBase {
		[SerializeField] private Vector2IntValue _previousGlobalCoordinates = null;
		[SerializeField] private Vector2IntValue _viewGlobalCoordinates = null;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			this.runValidationRoutine(
				() => this._previousGlobalCoordinates.Value == this._viewGlobalCoordinates.Value,
				this.done
			);
		}
	}
}
