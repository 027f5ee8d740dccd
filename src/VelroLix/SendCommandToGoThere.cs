/*
 * Looks up the HeroActorMovementService through getComponent, calls its Responsibility method and
 * then finishes the state.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VelroLix {
	public class SendCommandToGoThere : LocationStateBase {
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			var actorMovementService = this.getComponent<HeroActorMovementService>();
			actorMovementService.Responsibility();
			this.done();
		}
	}
}
