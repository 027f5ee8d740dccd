/*
 * Drops a head cell that was both entered and left, then answers yes only if a head remains and is
 * entered; CellList must be non-empty on entry.
 */
using UnityEngine;

namespace VelroLix {
	public class HaveValidDestination : LocationStateBase {
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			var state = getComponent<ActorsMoverSMSharedState>();

			if (state.CellList[0].Entered && state.CellList[0].Left) {
				state.CellList.RemoveAt(0);
			}
			
			if (state.CellList.Count > 0 && state.CellList[0].Entered) {
				yes();
			} else {
				no();
			}
		}
	}
}
