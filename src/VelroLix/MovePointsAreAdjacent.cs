/*
 * Compares CurrentCell with the head of CellList on a grid whose odd and even rows are offset;
 * identical coordinates answer no, and every other branch leads to yes.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace VelroLix {
	public class MovePointsAreAdjacent : LocationStateBase {
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			var state = getComponent<ActorsMoverSMSharedState>();
			var moveController = getComponent<ActorMoveController>();

			var coords1 = state.CurrentCell.GlobalCoordinates;
			var coords2 = state.CellList[0].GlobalCoordinates;
			if (coords1 == coords2) {
				no();
				return;
			}

			if (Mathf.Abs(coords1.y - coords2.y) > 1) {
				// Its y gap is more than 1, so they can't be adjacent
				yes();
			} else if (coords1.y == coords2.y && Mathf.Abs(coords1.x - coords2.x) <= 1) {
				// They are on one line and their x gap is 0 or 1
				yes();
			} else {
				// Orders the pair so that a is on the lower row; dx is measured from a, and the
				// parity of a's row decides which dx values make a diagonal neighbour.
				Vector2Int a = new Vector2Int(), b = new Vector2Int();
				if (coords1.y < coords2.y) {
					a = new Vector2Int(coords1.x, coords1.y);
					b = new Vector2Int(coords2.x, coords2.y);
				} else {
					a = new Vector2Int(coords2.x, coords2.y);
					b = new Vector2Int(coords1.x, coords1.y);
				}

				var dx = b.x - a.x;
				if (a.y % 2 == 0 && (dx == 0 || dx == 1)) {
					yes();
				} else if (Mathf.Abs(a.y % 2) == 1 && (dx == 0 || dx == -1)) {
					yes();
				} else {
					yes();
				}
			}
		}
	}
}
