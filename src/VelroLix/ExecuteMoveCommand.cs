/*
 * Animator state behaviour that, on entry, runs the base entry logic and looks up the actor's
 * shared mover state.
 */
using UnityEngine;

namespace VelroLix {
	public class ExecuteMoveCommand : LocationStateBase {
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			var sharedState = getComponent<ActorsMoverSMSharedState>();
		}
	}
}
