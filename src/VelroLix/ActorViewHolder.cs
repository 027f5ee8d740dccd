/*
 * Owns the actor's current view, built by ActorsViewService from either a prototype or client info
 * and published through View, which ActorMoveController watches. Each swap first returns the old
 * view to the service. It then requests a new one at the move controller's LastMovingPoint, so the
 * view appears where the pending path ends, and finally reapplies visibility alpha.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace VelroLix {
    public class ActorViewHolder : MonoBehaviour {
        [SerializeField]
        private FloatValue _actorHeight;
        [SerializeField]
        private ActorsViewService _actorsViewService;
        [SerializeField]
        private MyGrid _3DActorGrid;

        internal ReactiveProperty<IActorView> View { get; private set; } = new ReactiveProperty<IActorView>();
        private IActorView _currentPrototype;

        [SerializeField]
        private MapClientInfoStruct _clientInfo;
        internal ActorRace Race => _clientInfo.Race;

        public void ApplyView(IActorView actorPrototype) {
            // Same prototype as last time means the current view stays.
            if(_currentPrototype == actorPrototype) return;
            returnViewIfNeeded();
            View.Value = _actorsViewService.GetActor(actorPrototype, _clientInfo, _3DActorGrid, GetComponent<ActorMoveController>().LastMovingPoint, _actorHeight.Value);
            _currentPrototype = actorPrototype;
            GetComponent<ActorsVisibilityController>().ApplyAlphaBasedOnProximityToHero();
        }

        internal void ApplyView(MapClientInfoStruct clientInfo) {
            // Client info is compared only by Art, so info differing in other fields leaves both
            // the view and the stored _clientInfo unchanged.
            if(_clientInfo.Art == clientInfo.Art)
                return;
            returnViewIfNeeded();
            View.Value = _actorsViewService.GetActor(clientInfo, _3DActorGrid, GetComponent<ActorMoveController>().LastMovingPoint, _actorHeight.Value);
            _clientInfo = clientInfo;
            // Clearing the prototype lets a later prototype-based ApplyView rebuild even with the
            // previously used prototype.
            _currentPrototype = null;
            GetComponent<ActorsVisibilityController>().ApplyAlphaBasedOnProximityToHero();
        }

        public void Deinitialize() {
            returnViewIfNeeded();
            _currentPrototype = null;
            _clientInfo = default;
        }

        private void returnViewIfNeeded() {
            // View is set to null before the next view is assigned, so subscribers see the old
            // view leave first.
            if(View.Value != null) {
                View.Value.RemoveFromGrid();
                _actorsViewService.ReturnActor(View.Value);
                View.Value = null;
            }
        }
    }
}
