/*
 * Draws the hero's hover cursor and click-target marker over grid cells, choosing between a move
 * view and a swords view and coloring them by traversability. Start mirrors the reactive
 * mouse-over and mouse-down values into plain fields and tracks the hero through additions to and
 * removals from the actor list. FastUpdate reads those fields each frame. The hover cell is
 * classified only when the pointer enters a new cell. Its result is cached, then refined by a path
 * search queued on the main-thread queuer. The target marker is re-evaluated every frame while
 * _pointA differs from _pointB.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace VelroLix
{
    public class DestinationPointer : FastUpdatableMonoBehaviour
    {
        /// <summary>
        /// Each of these sources is mirrored by Start into the matching private field further down,
        /// so FastUpdate always works with the latest value without subscribing itself.
        /// </summary>
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseOverWorldPos;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseOverWorldRotation;
        [SerializeField] private IntReactiveStatelessValue _cellMouseDownLocationId;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownLocalPosition;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownGlobalPosition;
        [SerializeField] private IntReactiveStatelessValue _cellMouseOverLocationId;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverLocalPosition;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalPosition;
        [SerializeField] private NewLocationGraphValue _mapGraph;
        [SerializeField] private MyGrid _gismozForwardGrid;
        [SerializeField] private MyGrid _gismozBackGrid;
        /// <summary>
        /// _pointA is used as the hero's cell and the start of path searches; when it equals
        /// _pointB the target marker is hidden.
        /// </summary>
        [SerializeField] private Vector2IntValue _pointA;
        [SerializeField] private Vector2IntValue _pointB;
        [SerializeField] private GameObject _moveView;
        [SerializeField] private GameObject _moveTargetView;
        [SerializeField] private GameObject _swordsView;
        [SerializeField] private GameObject _swordsTargetView;
        [SerializeField] private ActorViewWrapperEnumerableValue _actorViews;
        [SerializeField] private ActorViewWrapperReactiveListValue _actorReactiveViews;
        [SerializeField] private Vector2IntActorViewListDictionaryValue _gridActors;
        /// <summary>
        /// Bit mask of surface types: a cell counts as traversable when its SurfaceType shares at
        /// least one bit with this value.
        /// </summary>
        [SerializeField] private CellSurfaceTypeValue _traversableMask;
        [SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer;

        [SerializeField] private Color _moveCursorColor = Color.green;
        [SerializeField] private Color _blockedMoveCursorColor = Color.red;
        [SerializeField] private Color _moveTargetCursorColor = Color.green;
        [SerializeField] private Color _blockedMoveTargetCursorColor = Color.red;
        [SerializeField] private float _movePulsingInterval = 5f;
        [SerializeField] private float _moveTargetPulsingInterval = 1f;

        /// <summary>
        /// The currently shown hover view, either _moveView or _swordsView, or null until a cell is
        /// first hovered; only this one of the pair is active.
        /// </summary>
        private GameObject _currentCursorView;
        /// <summary>
        /// Same as the hover view but for the mouse-down target: _moveTargetView, _swordsTargetView
        /// or null.
        /// </summary>
        private GameObject _currentTargetView;
        private Vector3 _mouseOverWorldPos;
        private Quaternion _mouseOverWorldRotation;
        private int _mouseDownLocationId;
        private Vector2Int _mouseDownLocalPosition;
        private Vector2Int _mouseDownGlobalPosition;
        private int _mouseOverLocationId;
        private Vector2Int _mouseOverLocalPosition;
        private Vector2Int _mouseOverGlobalPosition;

        /// <summary>
        /// Global coordinates of the last hovered cell that was classified; a match skips
        /// classification and reuses the cache. It starts at (0,0), so a first hover on (0,0) takes
        /// the cached branch with the default false.
        /// </summary>
        private Vector2Int _lastMouseOverCellGlobalPosition;
        private bool _mouseOverCellIsTraversableCache;
        /// <summary>
        /// Shared materials taken from the move views; setting their color changes every renderer
        /// that uses the same material.
        /// </summary>
        private Material _moveMaterialCache;
        private Material _moveTargetMaterialCache;

        private ActorsViewService _actorsViewServiceCache;

        private bool _mouseDownCellIsTraversable;
        /// <summary>
        /// Handle of the pending path search; while it is non-null no new search starts, so at most
        /// one search is in flight.
        /// </summary>
        private System.IDisposable _findPathCT;
        /// <summary>
        /// Hero view set and cleared by the list observers in Start; FastUpdate does nothing while
        /// it is null.
        /// </summary>
        private ActorViewWrapper _hero;

        private void Start()
        {
            _actorsViewServiceCache = GetComponent<ActorsViewService>();

            // All four views start hidden; FastUpdate activates at most one hover view and one
            // target view.
            _moveView.SetActive(false);
            _moveTargetView.SetActive(false);
            _swordsView.SetActive(false);
            _swordsTargetView.SetActive(false);

            // Each subscription only copies the newest emitted value into a field for FastUpdate
            // to read.
            _cellMouseOverWorldPos.ReactiveValue
                .Subscribe(value => _mouseOverWorldPos = value);
            _cellMouseOverWorldRotation.ReactiveValue
                .Subscribe(value => _mouseOverWorldRotation = value);
            _cellMouseDownLocationId.ReactiveValue
                .Subscribe(value => _mouseDownLocationId = value);
            _cellMouseDownLocalPosition.ReactiveValue
                .Subscribe(value => _mouseDownLocalPosition = value);
            _cellMouseDownGlobalPosition.ReactiveValue
                .Subscribe(value => _mouseDownGlobalPosition = value);
            _cellMouseOverLocationId.ReactiveValue
                .Subscribe(value => _mouseOverLocationId = value);
            _cellMouseOverLocalPosition.ReactiveValue
                .Subscribe(value => _mouseOverLocalPosition = value);
            _cellMouseOverGlobalPosition.ReactiveValue
                .Subscribe(value => _mouseOverGlobalPosition = value);

            // GetComponentInChildren returns the first Renderer found on the view or its children,
            // and its shared material is cached once here.
            _moveMaterialCache = _moveView.GetComponentInChildren<Renderer>().sharedMaterial;
            _moveTargetMaterialCache = _moveTargetView.GetComponentInChildren<Renderer>().sharedMaterial;

            // Only actors with IsHero pass the filters, so _hero follows the most recently added
            // hero and becomes null when any hero is removed.
            _actorReactiveViews.Value.ObserveAdd().Select(kvp => kvp.Value).Where(v => v.IsHero).Subscribe(v => _hero = v);
            _actorReactiveViews.Value.ObserveRemove().Select(kvp => kvp.Value).Where(v => v.IsHero).Subscribe(_ => _hero = null);
        }

        protected override void FastUpdate()
        {
            // Until the graph and the hero both exist, views keep whatever position and state they
            // last had.
            if (_mapGraph.Value == null) return;
            if (_hero == null) return;

            // Defaults to true, so when the hovered location is not in the graph the cursor keeps
            // the traversable color.
            var mouseOverCellIsTraversable = true;
            if (_mapGraph.Value.ContainsLocation(_mouseOverLocationId))
            {
                var mouseOverCell = _mapGraph.Value.GetCellByCellLocalCoordinates(_mouseOverLocationId, _mouseOverLocalPosition);
                // Still on the same cell: reuse the cached answer, which a finished path search
                // may have replaced since the cell was entered.
                if (_lastMouseOverCellGlobalPosition == mouseOverCell.GlobalCoordinates)
                {
                    mouseOverCellIsTraversable = _mouseOverCellIsTraversableCache;
                }
                else
                {
                    _lastMouseOverCellGlobalPosition = mouseOverCell.GlobalCoordinates;
                    // Every newly hovered cell runs this block, whether or not it has an entry in
                    // the actor dictionary.
                    {
                        var someoneInCell = false;
                        // A cell holds a rival when any actor listed at its coordinates has a race
                        // IsRivalTo the hero's race; the loop stops at the first match.
                        if (_gridActors.Value.ContainsKey(mouseOverCell.GlobalCoordinates))
                        {
                            var actors = _gridActors.Value[mouseOverCell.GlobalCoordinates];
                            for (int i = 0; i < actors.Count; i++)
                            {
                                if (actors[i].Race.IsRivalTo(_hero.Race))
                                {
                                    someoneInCell = true;
                                    break;
                                }
                            }
                        }

                        if (someoneInCell)
                        {
                            // The view is swapped only when it differs, so the active view is not
                            // toggled off and on every new cell.
                            if (_currentCursorView != _swordsView)
                            {
                                _currentCursorView?.SetActive(false);
                                _currentCursorView = _swordsView;
                                _currentCursorView.SetActive(true);
                            }
                        }
                        else
                        {
                            if (_currentCursorView != _moveView)
                            {
                                _currentCursorView?.SetActive(false);
                                _currentCursorView = _moveView;
                                _currentCursorView.SetActive(true);
                            }

                            var heroCell = _mapGraph.Value.GetCellByCellGlobalCoordinates(_pointA.Value);
                            // Example: if the mask held UnBlocked and NeutralZone bits, a
                            // NeutralZone cell gives a nonzero AND and counts as traversable,
                            // while a cell with neither bit gives zero.
                            mouseOverCellIsTraversable = (mouseOverCell.SurfaceType & _traversableMask.Value) != 0;
                            if (mouseOverCellIsTraversable)
                            {
                                // A cell entered while a search is still pending keeps only the
                                // mask result, since no second search is queued.
                                if (_findPathCT == null)
                                    _findPathCT = _mainThreadTasksQueuer
                                    .ScheduleTask<Stack<NewLocationGraph.Cell>>(() => _mapGraph.Value
                                        .FindPathCoroutine(heroCell, 
                                                            mouseOverCell, 
                                                            CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone, 
                                                            _hero.Race, 
                                                            _gridActors.Value,
                                                            true))
                                    .Subscribe(path =>
                                    {
                                        // Clearing the handle lets the next newly hovered cell
                                        // start its own search.
                                        _findPathCT?.Dispose();
                                        _findPathCT = null;
                                        // The path result is stored in the cache while the pointer
                                        // stays on this cell, so the following frames show it.
                                        mouseOverCellIsTraversable = path != null && path.Count > 0;
                                        // A result for a cell the pointer has already left is
                                        // dropped, so it never recolors a different cell.
                                        if (_lastMouseOverCellGlobalPosition == mouseOverCell.GlobalCoordinates)
                                            _mouseOverCellIsTraversableCache = mouseOverCellIsTraversable;
                                    });
                            }
                        }

                        // Stores the mask-based answer (or true for a rival cell) for the
                        // following frames; a later path result for this cell replaces it.
                        _mouseOverCellIsTraversableCache = mouseOverCellIsTraversable;
                    }
                }
            }

            // Equal points hide the target marker; otherwise the marker follows the mouse-down
            // cell.
            var isHero = _pointA.Value == _pointB.Value;
            if (isHero)
            {
                if (_currentTargetView != null)
                {
                    _currentTargetView.SetActive(false);
                    _currentTargetView = null;
                }
            }
            else
            {
                // Unlike the hover cell, the mouse-down cell is re-examined every frame, so a
                // rival stepping in or out switches the marker right away.
                if (_mapGraph.Value.ContainsLocation(_mouseDownLocationId))
                {
                    var mouseDownCell = _mapGraph.Value.GetCellByCellLocalCoordinates(_mouseDownLocationId, _mouseDownLocalPosition);
                    {
                        var someoneInCell = false;
                        if (_gridActors.Value.ContainsKey(mouseDownCell.GlobalCoordinates))
                        {
                            var actors = _gridActors.Value[mouseDownCell.GlobalCoordinates];
                            for (int i = 0; i < actors.Count; i++)
                            {
                                if (actors[i].Race.IsRivalTo(_hero.Race))
                                {
                                    someoneInCell = true;
                                    break;
                                }
                            }
                        }

                        if (someoneInCell)
                        {
                            if (_currentTargetView != _swordsTargetView)
                            {
                                _currentTargetView?.SetActive(false);
                                _currentTargetView = _swordsTargetView;
                                _currentTargetView.SetActive(true);
                            }
                        }
                        else
                        {
                            if (_currentTargetView != _moveTargetView)
                            {
                                _currentTargetView?.SetActive(false);
                                _currentTargetView = _moveTargetView;
                                _currentTargetView.SetActive(true);
                            }
                            // The target color relies on the surface mask alone; in the rival case
                            // the previous value is kept.
                            _mouseDownCellIsTraversable = (mouseDownCell.SurfaceType & _traversableMask.Value) != 0;
                        }
                    }
                }
            }

            if (_currentCursorView != null)
            {
                // MovePointerView.Location on the active view selects the back or forward grid,
                // which converts the hovered global grid coordinates into a world position.
                var gridForGizmos = _currentCursorView.GetComponent<MovePointerView>().Location == GizmoLocation.Back ? _gismozBackGrid : _gismozForwardGrid;
                var cursorPositionOffset = gridForGizmos
                    .GetGlobalPositionOfGridCoords(_mouseOverGlobalPosition, true);
                _currentCursorView.transform.position = cursorPositionOffset;
                // Both views use the hover rotation, including the target marker below.
                _currentCursorView.transform.rotation = _mouseOverWorldRotation;
                // The color goes to the move view's material even when the swords view is the
                // current one.
                _moveMaterialCache.color = mouseOverCellIsTraversable ? _moveCursorColor : _blockedMoveCursorColor;
                _moveMaterialCache.SetFloat("_TimePulsingInterval", _movePulsingInterval);
            }

            if (_currentTargetView != null)
            {
                var gridForGizmos = _currentTargetView.GetComponent<MovePointerView>().Location == GizmoLocation.Back ? _gismozBackGrid : _gismozForwardGrid;
                var cursorPositionOffset = gridForGizmos
                    .GetGlobalPositionOfGridCoords(_mouseDownGlobalPosition, true);
                _currentTargetView.transform.position = cursorPositionOffset;
                _currentTargetView.transform.rotation = _mouseOverWorldRotation;
                // Target color and pulse interval are written to the move-target material each
                // frame while a target view is shown.
                _moveTargetMaterialCache.color = _mouseDownCellIsTraversable ? _moveTargetCursorColor : _blockedMoveTargetCursorColor;
                _moveTargetMaterialCache.SetFloat("_TimePulsingInterval", _moveTargetPulsingInterval);
            }
        }
    }
}
