/*
 * Removes stale Left cells from the shared CellList and then calls done(); the pruning runs only
 * while a left-never-entered cell and an entered cell both exist.
 */
using System.Linq;
using UnityEngine;

namespace VelroLix {
	public class StripOldStuff : LocationStateBase {
		[SerializeField, Tooltip("Какой возраст считается старостью в миллисекундах")] 
		private int _isOldMilliseconds = 1000;
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			var state = getComponent<ActorsMoverSMSharedState>();
			var unixSeconds = DateTimeExtensions.GetUnixTimeMilliSeconds();
			
			if (state.CellList.Count(c => c.Left && !c.Entered) > 0 && state.CellList.Count(c => c.Entered) > 0) {
				// The cutoff is the entered cell with the largest TimeStamp, and every Left cell
				// stamped before it is removed. Example: with an entered cell at 300 and Left
				// cells at 50 and 400, only the cell at 50 goes.
				var oldestLeftLandingCellWithNoEntering = state.CellList.Where(c => c.Entered)
					.OrderByDescending(c => c.TimeStamp)
					.First();
				for (var i = 0; i < state.CellList.Count; i++) {
					if (state.CellList[i].Left && state.CellList[i].TimeStamp < oldestLeftLandingCellWithNoEntering.TimeStamp) {
						state.CellList.RemoveAt(i--);
					}
				}	
			}
			done();
		}
	}
}
