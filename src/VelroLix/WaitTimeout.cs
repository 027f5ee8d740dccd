/*
 * Animator state that runs the base entry logic and then finishes straight away.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VelroLix {
	public class WaitTimeout : ReloadCheckingStateBase {
		[SerializeField] private FloatValue _serverEstimatedPing = null;
		[SerializeField] private FloatValue _actorsSpeed = null;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			this.done();
		}
	}
}
