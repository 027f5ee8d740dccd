/*
 * Moves a pooled actor's view cell by cell along a queue of (location, local cell) points. Callers
 * enqueue points. Each FastUpdate resolves the head point to global coordinates through the
 * location graph and lerps the view from the grid position of StartingMovingPoint toward that
 * cell. It also drives the ActorAnimationController with the heading, and on arrival publishes the
 * new cell and dequeues it. The view comes from ActorViewHolder.View and the grid from that view,
 * both subscribed when the object leaves the pool. Updates do nothing until both are present.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace VelroLix {
    public sealed class ActorMoveController : FastUpdatableMonoBehaviour, IPoolObject {
        public Vector2IntValue ViewGlobalGridPosition;
        public Vector2IntReactiveStatefulValue ReactiveViewGlobalGridPosition;

        /// <summary>
        /// Assigning a non-null value at once publishes the view's current local position, so a
        /// view must already be attached then; assigning null never touches the view.
        /// </summary>
        public Vector3ReactiveStatefulValue MapOffset {
            get => _mapOffset;
            set {
                _mapOffset = value;
                _mapOffset?.Publish(_viewCache.GetLocalPosition());
            }
        }
        private Vector3ReactiveStatefulValue _mapOffset;

        /// <summary>
        /// Global coordinates where the actor ends up once the queue drains: the last queued point
        /// resolved through the location graph, or StartingMovingPoint when nothing is queued.
        /// ActorViewHolder places newly created views here.
        /// </summary>
        public Vector2Int LastMovingPoint {
            get {
                if(_movingPoints.Count > 0) {
                    var lastMovingPoint = _movingPoints[_movingPoints.Count - 1];
                    var mapGraphValue = _mapGraph.Value;
                    return mapGraphValue.GetCellByCellLocalCoordinates(lastMovingPoint.locationId, lastMovingPoint.localPosition).GlobalCoordinates;
                } else
                    return StartingMovingPoint;
            }
        }

        public Vector2Int StartingMovingPoint;

        [SerializeField]
        private NewLocationGraphValue _mapGraph;
        [SerializeField]
        private FloatValue _speed;
        [SerializeField]
        private float _minimumTeleportationDistance = 5f; // минимально необходимое растояние, при котором персонаж произведёт телепортацию
        [SerializeField]
        private float _timeBeforeIdle = 1f; // время между остановкой и началом анимации ожидания
        private float _timeLeftBeforeIdle = 0f; // оставшееся время до начала анимации ожидания

        /// <summary>
        /// Pending points in arrival order; index 0 is the one being walked to, and it is removed
        /// only once reached.
        /// </summary>
        private readonly List<(int locationId, Vector2Int localPosition)> _movingPoints = new List<(int locationId, Vector2Int localPosition)>();

        private ActorAnimationController _animationControllerCache;
        /// <summary>
        /// Progress from 0 to 1 between StartingMovingPoint and the head point, reset to 0 after
        /// each arrival.
        /// </summary>
        private float _currentPointMovingRatio;

        private IActorView _viewCache;
        private MyGrid _gridCache;
        private System.IDisposable _viewUpdatesCT, _gridUpdatesCT;

        private Vector3 _lastDirection = Vector3.back;

        /// <summary>
        /// The grid subscription is made once and kept while views change; a null view, which
        /// ActorViewHolder sets while swapping views, disposes it so the next view's grid is
        /// subscribed afresh.
        /// </summary>
        private void onViewUpdate(IActorView view) {
            _viewCache = view;
            if(view != null) {
                if(_gridUpdatesCT == null)
                    _gridUpdatesCT = view.Grid.Where(grid => grid != null).Subscribe(onGridUpdate);
            } else {
                _gridUpdatesCT?.Dispose();
                _gridUpdatesCT = null;
            }
        }
        /// <summary>
        /// Snaps the view to the cell in StartingMovingPoint whenever a non-null grid arrives,
        /// leaving the queue as it is.
        /// </summary>
        private void onGridUpdate(MyGrid grid) {
            _gridCache = grid;
            var pos = _gridCache.GetLocalPositionOfGridCoords(StartingMovingPoint, true);
            _viewCache.SetLocalPosition(pos);
            MapOffset?.Publish(pos);
        }

        public void EnqueMovingPoint(int locationId, Vector2Int localPosition) {
            _movingPoints.Add((locationId, localPosition));
        }
        internal void SetSpeed(FloatValue speed) => _speed = speed;

        protected override sealed void FastUpdate() {
            if(_viewCache == null || _gridCache == null)
                return;
            // With nothing queued the actor keeps its last heading at zero magnitude; once the
            // idle timer runs out it turns to Vector3.back with a tiny non-zero magnitude.
            if(_movingPoints.Count == 0) {
                _animationControllerCache.Move(_lastDirection, 0);
                if(_timeLeftBeforeIdle <= 0f) {
                    _animationControllerCache.Move(Vector3.back, 0.000001f);
                    _lastDirection = Vector3.back;
                } else
                    _timeLeftBeforeIdle -= Time.deltaTime;
            } else {
                if(_timeLeftBeforeIdle <= 0f) {
                    _animationControllerCache.Move(Vector3.back, 0.000001f);
                    _lastDirection = Vector3.back;
                } else
                    _timeLeftBeforeIdle -= Time.deltaTime;
                // Every frame with a queued point refills the timer, so the idle countdown starts
                // only after the last point is reached; with _timeBeforeIdle 1 the back-facing
                // call comes about one second after arrival.
                _timeLeftBeforeIdle = _timeBeforeIdle;
                var currentMovingPoint = _movingPoints[0];
                var locationId = currentMovingPoint.locationId;
                var localPosition = currentMovingPoint.localPosition;

                var cellInfo = _mapGraph.Value.GetCellByCellLocalCoordinates(locationId, localPosition);
                var globalCoordinates = cellInfo.GlobalCoordinates;

                // Interpolation always starts from the committed cell, not from where the view
                // currently is, so the same ratio gives the same position every frame.
                var viewCurrentLocalGridPosition =
                    _gridCache.GetLocalPositionOfGridCoords(StartingMovingPoint, true);
                var movingDestinationLocalGridPosition =
                    _gridCache.GetLocalPositionOfGridCoords(globalCoordinates, true);

                var distance = Vector2Int.Distance(StartingMovingPoint, globalCoordinates);

                // Euclidean grid distance decides a jump: (0,0) to (6,0) gives 6 > 5 with the
                // default threshold, so the ratio goes straight to 1. Otherwise, with speed 2 and
                // deltaTime 0.1, the ratio grows by 0.2 per frame and arrives in five frames.
                if(distance > _minimumTeleportationDistance)
                    _currentPointMovingRatio = 1f;
                else
                    _currentPointMovingRatio = Mathf.Clamp01(_currentPointMovingRatio + Time.deltaTime * _speed.Value);

                var newPos = Vector3.Lerp(viewCurrentLocalGridPosition, movingDestinationLocalGridPosition, _currentPointMovingRatio);
                _viewCache.SetLocalPosition(newPos);
                MapOffset?.Publish(newPos);

                // Grid-local x and y become x and z, the plane in which Vector3.back is the idle
                // heading.
                var v = (movingDestinationLocalGridPosition - viewCurrentLocalGridPosition).normalized;
                _lastDirection = new Vector3(v.x, 0, v.y);
                _animationControllerCache.Move(_lastDirection, 1);

                // Exact comparison works because both branches above end at exactly 1. The cell is
                // committed to the view, StartingMovingPoint and both published values before
                // dequeuing, so the next point starts from here.
                if(_currentPointMovingRatio == 1f) {
                    _viewCache.UpdateGridPosition(globalCoordinates);
                    StartingMovingPoint = globalCoordinates;
                    ViewGlobalGridPosition?.Publish(globalCoordinates);
                    ReactiveViewGlobalGridPosition?.Publish(globalCoordinates);
                    _movingPoints.RemoveAt(0);
                    _currentPointMovingRatio = 0f;
                }
            }
        }

        /// <summary>
        /// Movement begins only once this subscription delivers a view whose grid is non-null.
        /// </summary>
        void IPoolObject.OnBeforeExitPool() {
            _animationControllerCache = GetComponent<ActorAnimationController>();
            _viewUpdatesCT = GetComponent<ActorViewHolder>().View.Subscribe(onViewUpdate);
            enabled = true;
        }

        /// <summary>
        /// Drops both subscriptions, any unfinished path and partial progress, and stops updates
        /// until the object next leaves the pool.
        /// </summary>
        void IPoolObject.OnBeforeReturnToPool() {
            _viewUpdatesCT?.Dispose();
            _viewUpdatesCT = null;
            _gridUpdatesCT?.Dispose();
            _gridUpdatesCT = null;
            _movingPoints.Clear();
            _currentPointMovingRatio = 0f;
            enabled = false;
        }

        public void OnAfterCreatedInPool() { }
    }
}
