/*
 * Passes movement requests to the view held by the sibling ActorViewHolder, and does nothing while
 * that view is null.
 */
using UnityEngine;

namespace VelroLix {
	public class ActorAnimationController : MonoBehaviour {
		private ActorViewHolder _viewHolderCache;
		
		private void Start() => _viewHolderCache = GetComponent<ActorViewHolder>();

		public void Move(Vector3 direction, float speed) {
			_viewHolderCache.View.Value?.Act(direction, speed);
		}
	}
}
