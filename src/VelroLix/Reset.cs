/*
 * Sets point B to point A, which drops any pending target, and finishes the state.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VelroLix {
	public class Reset : LocationStateBase {
		[SerializeField] private Vector2IntValue _pointA = null;
		[SerializeField] private Vector2IntValue _pointB = null;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			this._pointB.Publish(this._pointA.Value);
			this.done();
		}
	}
}
