/*
 * On entering this animator state, sets SaveToDestroy and, if the shared mover state records
 * WereDead, reports the death through the ActorsServiceCommunicator component; one location id
 * gets an extra warning logged first.
 */
using UnityEngine;

namespace VelroLix {
	public class ActorDeinitialized : LocationStateBase {
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			SaveToDestroy = true;

			var sharedState = getComponent<ActorsMoverSMSharedState>();
			
			if (sharedState.WereDead) {
				if (sharedState.LocationId == 8573) {
					Debug.LogWarning("Saying we're dead!!!!!!!");
				}
				
				getComponent<ActorsServiceCommunicator>().SayWereDead();
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}
}
