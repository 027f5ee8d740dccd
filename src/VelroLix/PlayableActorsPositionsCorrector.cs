/*
 * Spreads actors that share a cell so that they do not overlap on screen. Each frame, non-hero
 * actors with a grid are stacked along the camera's up direction, 15 units apart per cell.
 * Non-rival actors within a cell radius of the hero are then pushed away along a camera-based
 * diagonal, more strongly the closer they are. Rival actors near the hero keep their stacked
 * offset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelroLix
{
    public class PlayableActorsPositionsCorrector : FastUpdatableMonoBehaviour
    {
        [SerializeField] private ActorViewWrapperEnumerableValue _actorViews;
        [SerializeField] private NewLocationGraphValue _mapGraph;
        [SerializeField] private Vector2IntActorViewListDictionaryValue _gridActors;
        [SerializeField] private IActorViewReactiveStatefulValue _heroActor;

        private List<KeyValuePair<float, IActorView>> _actorsByDistanceToHero = new List<KeyValuePair<float, IActorView>>();
        private ActorsViewService _actorsViewServiceCache;
        private float _cellRadius;

        private Vector3 _cameraForwardVector, _cameraOffsetVector;

        private void Start()
        {
            _actorsViewServiceCache = GetComponent<ActorsViewService>();
            _cellRadius = 33.951843f;

            // Camera directions are converted into local space once, so later camera rotation does
            // not affect them.
            _cameraForwardVector = transform.InverseTransformDirection(Camera.main.transform.up);
            _cameraOffsetVector  = transform.InverseTransformDirection(Camera.main.transform.right * -1f + Camera.main.transform.forward * -1f) * 0.25f;
        }

        protected override void FastUpdate()
        {
            if (_heroActor.Value == null) return;

            Vector3 heroPos = _heroActor.Value.GetLocalPosition();

            int i = 0;
            // The stack index restarts for each cell. Example: the first non-hero actor in a cell
            // gets offset 0, the second 15 and the third 30.
            foreach ((Vector2Int gridCoords, List<IActorView> views) in _gridActors.Value)
            {
                i = 0;
                foreach (var view in views)
                {
                    // Actors with no grid get no offset and are not counted toward the stack.
                    if (view.Grid.Value == null) continue;

                    if (!view.IsHero)
                    {
                        float distance = Vector3.Distance(view.GetLocalPosition(), heroPos);
                        if (distance <= _cellRadius)
                            _actorsByDistanceToHero.Add(new KeyValuePair<float, IActorView>(distance, view));
                    }

                    if (!view.IsHero) view.SetAdditionalLocalPositionOffset(_cameraForwardVector * i++ * 15f);
                }
            }

            i = 0;
            // The index here runs across all near actors in collection order, starting at 15 for
            // the first.
            foreach ((float distance, IActorView view) in _actorsByDistanceToHero)
            {
                // Example: an actor 0 units away gets progress 1, so the full 0.25-scaled diagonal
                // is multiplied by the 33.95 cell radius. At the radius, progress is 0.
                float progress = 1f - distance / _cellRadius;

                if (view.Race.IsRivalTo(_heroActor.Value.Race))
                {
                }
                else view.SetAdditionalLocalPositionOffset(_cameraOffsetVector * _cellRadius * progress + _cameraForwardVector * (++i) * 15f);
            }

            // Cleared every frame so that actors collected now are not reprocessed next frame.
            _actorsByDistanceToHero.Clear();
        }
    }
}
