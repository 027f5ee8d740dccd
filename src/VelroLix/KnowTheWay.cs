/*
 * Checks whether the stored path still leads to point B. It finishes when A equals B, answers yes
 * when the path's last step lies at B, and answers no when the path is empty or ends elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VelroLix {
	public class KnowTheWay : LocationStateBase {
		[SerializeField] private PathValue _path = null;
		[SerializeField] private Vector2IntValue _pointA = null;
		[SerializeField] private Vector2IntValue _pointB = null;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (this._pointA.Value == this._pointB.Value) {
				this.done();
			} else if (this._path.Steps.Count == 0 || this._path.Steps[this._path.Steps.Count - 1].GlobalCoordinates != this._pointB.Value) {
				this.no();
			} else {
				this.yes();
			}
		}
	}
}
