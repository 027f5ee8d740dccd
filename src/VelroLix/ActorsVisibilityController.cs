/*
 * Hides the actor's view when the hero is far away: each update compares the actor's current cell
 * from the shared state with the hero's coordinates. It then sets the view alpha to 0 or to the
 * view's DefaultAlpha.
 */
using UnityEngine;

namespace VelroLix {
    public class ActorsVisibilityController : FastUpdatableMonoBehaviour, IPoolObject {
        [SerializeField]
        private IntValue _visibiltyRadius;
        [SerializeField]
        private Vector2IntValue _heroCoordinates;
        [SerializeField]
        private bool _debug;

        private bool? _isOutOfSightCache;
        private ActorsMoverSMSharedState _sharedState;
        private ActorViewHolder _viewHolder;

        private void Start() {
            // Components are cached here, so FastUpdate relies on both being on the same object.
            _sharedState = GetComponent<ActorsMoverSMSharedState>();
            _viewHolder = GetComponent<ActorViewHolder>();
        }

        public void ApplyAlphaBasedOnProximityToHero() {
        }

        protected override void FastUpdate() {
            var distanceX = Mathf.Abs(_sharedState.CurrentCell.GlobalCoordinates.x - _heroCoordinates.Value.x);
            var distanceY = Mathf.Abs(_sharedState.CurrentCell.GlobalCoordinates.y - _heroCoordinates.Value.y);
            // The test is per axis, a square around the hero: with radius 3, hero at (1,1) and
            // actor at (5,2), dx 4 exceeds 3 and the actor is hidden.
            var isOutOfSightCache = distanceX > _visibiltyRadius.Value || distanceY > _visibiltyRadius.Value;
            _viewHolder.View.Value.SetAlpha(isOutOfSightCache ? 0f : _viewHolder.View.Value.DefaultAlpha);
        }

        public void OnBeforeExitPool() {
            _isOutOfSightCache = default;
        }

        public void OnBeforeReturnToPool() {
            _isOutOfSightCache = default;
        }

        public void OnAfterCreatedInPool() { }
    }
}
