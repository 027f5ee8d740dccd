/*
 * Shows hover and click-target markers on grid cells by instantiating prefabs, driven by reactive
 * streams instead of per-frame polling. When a hero is added, Start builds streams of changed
 * hover and mouse-down coordinates, maps them to graph cells, classifies each cell and passes it
 * to onCellOver or onCellDown. Those handlers destroy the previous instance and place a new one
 * through placeOnGrid. A target marker is removed once _pointA later changes to equal _pointB or a
 * new click arrives. Hero removal destroys both markers and ends the streams, while FastUpdate
 * keeps live instances positioned on their grids.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

namespace VelroLix
{
    public class LocationPointersSystem : FastUpdatableMonoBehaviour
    {
        [SerializeField] private ActorViewWrapperReactiveListValue _actorViews;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalPosition;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownGlobalPosition;
        [SerializeField] private NewLocationGraphValue _mapGraph;
        [SerializeField] private Vector2IntValue _pointA;
        [SerializeField] private Vector2IntValue _pointB;
        [SerializeField] private CellSurfaceTypeValue _traversableMask;
        [SerializeField] private MyGrid _gismozForwardGrid;
        [SerializeField] private MyGrid _gismozBackGrid;
        [SerializeField] private GameObject _moveNonTraversableViewPrefab;
        [SerializeField] private GameObject _moveNonTraversableTargetViewPrefab;
        [SerializeField] private GameObject _moveTraversableViewPrefab;
        [SerializeField] private GameObject _moveTraversableTargetViewPrefab;
        [SerializeField] private GameObject _swordsViewPrefab;
        [SerializeField] private GameObject _swordsTargetViewPrefab;
        [SerializeField] private ActorRaceValue _heroRace;
        [SerializeField] private Vector2IntActorViewListDictionaryValue _gridActors;

        /// <summary>
        /// Picks the prefab: a rival presence wins first, then the traversable mask decides between
        /// the two move variants.
        /// </summary>
        private enum CellType
        {
            Traversable,
            NonTraversable,
            Rival
        }

        /// <summary>
        /// Live instances, not prefabs, plus the grid coordinates they stand on; each is destroyed
        /// before its replacement is created.
        /// </summary>
        private GameObject _currentOver;
        private Vector2Int _currentOverGlobalPosition;
        private GameObject _currentDown;
        private Vector2Int _currentDownGlobalPosition;

        /// <summary>
        /// Watcher that ends the current target once _pointA reaches _pointB; non-null while a
        /// target marker is pending.
        /// </summary>
        private IDisposable _downAwaiterCt;

        private void Start()
        {
            var heroObservable = _actorViews.Value
                .ObserveAdd()
                .Select(kvp=>kvp.Value)
                .Where(v=>v.IsHero);
            var heroRaceObservable = heroObservable.Select(h=>h.Race);
            var heroRemovedObservable = _actorViews.Value
                .ObserveRemove()
                .Select(kvp=>kvp.Value)
                .Where(v=>v.IsHero);

            // Shared by both subscriptions below, so a later hero addition can replace the streams
            // and hero removal can dispose them.
            IDisposable cellsOverCt = null;
            IDisposable cellsDownCt = null;
            // Each hero addition rebuilds both streams with that hero's race captured, disposing
            // the previous pair first so only one pair is ever active.
            heroRaceObservable.Subscribe(heroRace =>
            {
                var cellOverObservable = _cellMouseOverGlobalPosition
                    .ReactiveValue
                    .DistinctUntilChanged()
                    .Select(pos => _mapGraph.Value.ContainsCellGlobalCoordinates(pos)
                        ? _mapGraph.Value.GetCellByCellGlobalCoordinates(pos)
                        : null)
                    .Where(c => c != null)
                    .Select(cell => (cell, determineCellType(cell, heroRace)));
                var cellDownObservable = _cellMouseDownGlobalPosition
                    .ReactiveValue
                    .DistinctUntilChanged()
                    .Select(pos => _mapGraph.Value.ContainsCellGlobalCoordinates(pos)
                        ? _mapGraph.Value.GetCellByCellGlobalCoordinates(pos)
                        : null)
                    .Where(c => c != null)
                    .Select(cell => (cell, determineCellType(cell, heroRace)));
                cellsOverCt?.Dispose();
                // AddTo(this) also ends the subscription when this component's GameObject is
                // destroyed.
                cellsOverCt = cellOverObservable.Subscribe(onCellOver).AddTo(this);
                cellsDownCt?.Dispose();
                cellsDownCt = cellDownObservable.Subscribe(onCellDown).AddTo(this);
            }).AddTo(this);

            heroRemovedObservable.Subscribe(_ =>
            {
                // Removes the target marker and its watcher first, then the hover marker, then
                // stops both streams.
                onPathEnded();
                if (_currentOver != null)
                {
                    Destroy(_currentOver);
                    _currentOver = null;
                }
                cellsOverCt?.Dispose();
                cellsDownCt?.Dispose();
            }).AddTo(this);
        }

        /// <summary>
        /// Rival actors count only on cells whose SurfaceType is not exactly NeutralZone; for
        /// example a rival on a NeutralZone cell falls through to the mask test and can yield
        /// Traversable.
        /// </summary>
        private CellType determineCellType(NewLocationGraph.Cell mouseOverCell, ActorRace heroRace)
        {
            var someoneInCell = false;
            if (_gridActors.Value.ContainsKey(mouseOverCell.GlobalCoordinates))
            {
                var actors = _gridActors.Value[mouseOverCell.GlobalCoordinates];
                for (int i = 0; i < actors.Count; i++)
                {
                    if (actors[i].Race.IsRivalTo(heroRace))
                    {
                        someoneInCell = true;
                        break;
                    }
                }
            }

            if (mouseOverCell.SurfaceType != CellSurfaceType.NeutralZone && someoneInCell) return CellType.Rival;

            var heroCell = _mapGraph.Value.GetCellByCellGlobalCoordinates(_pointA.Value);
            var mouseOverCellIsTraversable = (mouseOverCell.SurfaceType & _traversableMask.Value) != 0;
            if (!mouseOverCellIsTraversable) return CellType.NonTraversable;

            return CellType.Traversable;
        }

        private void onCellDown((NewLocationGraph.Cell cell, CellType type) info)
        {
            // A new click cancels the pending arrival watcher and removes the old target marker
            // before placing the new one.
            if (_downAwaiterCt != null) onPathEnded();
            
            switch (info.type)
            {
                case CellType.Traversable:
                    if (_currentDown != null)
                        Destroy(_currentDown);

                    // Only traversable targets get a synchronous path search from _pointA; a null
                    // or empty path shows the non-traversable target prefab. This search uses
                    // _heroRace.Value rather than the race captured in the stream.
                    var heroCell = _mapGraph.Value.GetCellByCellGlobalCoordinates(_pointA.Value);
                    var path = _mapGraph.Value.FindPath(heroCell, 
                        info.cell, 
                        CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone, 
                        _heroRace.Value, 
                        _gridActors.Value,
                        true);

                    _currentDown = placeOnGrid(path == null || path.Count == 0 ? _moveNonTraversableTargetViewPrefab : _moveTraversableTargetViewPrefab, info.cell.GlobalCoordinates);
                    break;
                case CellType.NonTraversable:
                    if (_currentDown != null)
                        Destroy(_currentDown);

                    _currentDown = placeOnGrid(_moveNonTraversableTargetViewPrefab, info.cell.GlobalCoordinates);
                    break;
                case CellType.Rival:
                    if (_currentDown != null)
                        Destroy(_currentDown);

                    _currentDown = placeOnGrid(_swordsTargetViewPrefab, info.cell.GlobalCoordinates);
                    break;
            }
            _currentDownGlobalPosition = info.cell.GlobalCoordinates;

            // ObserveEveryValueChanged emits the current value on subscription, so Skip(1) ensures
            // only a later change of _pointA that equals _pointB ends the target.
            _downAwaiterCt = _pointA
                .ObserveEveryValueChanged(a=>a.Value)
                .Skip(1)
                .Where(a=>a==_pointB.Value)
                .Subscribe(_=> onPathEnded())
                .AddTo(this);
        }

        protected override void FastUpdate()
        {
            // Markers are re-placed every frame so they follow their grid; each instance's
            // MovePointerView.Location chooses which grid.
            if (_currentDown != null)
            {
                var startViewParams = _currentDown.GetComponent<MovePointerView>();
                var startGrid = startViewParams.Location == GizmoLocation.Back ? _gismozBackGrid : _gismozForwardGrid;
                var startPointPositionOffset = startGrid
                    .GetGlobalPositionOfGridCoords(_currentDownGlobalPosition, true);
                _currentDown.transform.position = startPointPositionOffset;
            }

            if (_currentOver != null)
            {
                var gridLocation = _currentOver.GetComponent<MovePointerView>();
                var grid = gridLocation.Location == GizmoLocation.Back ? _gismozBackGrid : _gismozForwardGrid;
                var globalPosition = grid.GetGlobalPositionOfGridCoords(_currentOverGlobalPosition, true);
                _currentOver.transform.position = globalPosition;
            }
        }

        private void onPathEnded()
        {
            _downAwaiterCt?.Dispose();
            _downAwaiterCt = null;

            // The field still references the destroyed object; Unity's overloaded null comparison
            // reports it as null once destruction has completed.
            if (_currentDown!=null) Destroy(_currentDown);
        }

        private void onCellOver((NewLocationGraph.Cell cell, CellType type) info)
        {
            // Every accepted hover replaces the instance, even when the cell type is unchanged.
            switch (info.type)
            {
                case CellType.Traversable:
                    if (_currentOver != null)
                        Destroy(_currentOver);

                    _currentOver = placeOnGrid(_moveTraversableViewPrefab, info.cell.GlobalCoordinates);
                    break;
                case CellType.NonTraversable:
                    if (_currentOver != null)
                        Destroy(_currentOver);

                    _currentOver = placeOnGrid(_moveNonTraversableViewPrefab, info.cell.GlobalCoordinates);
                    break;
                case CellType.Rival:
                    if (_currentOver != null)
                        Destroy(_currentOver);

                    _currentOver = placeOnGrid(_swordsViewPrefab, info.cell.GlobalCoordinates);
                    break;
            }
            _currentOverGlobalPosition = info.cell.GlobalCoordinates;
        }

        /// <summary>
        /// Location is read from the prefab itself to choose the grid before instantiation, and
        /// SetActive(true) makes prefabs saved as inactive visible.
        /// </summary>
        private GameObject placeOnGrid(GameObject prefab, Vector2Int globalCoordinates)
        {
            var startViewParams = prefab.GetComponent<MovePointerView>();
            var startGrid = startViewParams.Location == GizmoLocation.Back ? _gismozBackGrid : _gismozForwardGrid;
            var startPointPositionOffset = startGrid
                .GetGlobalPositionOfGridCoords(globalCoordinates, true);
            var instance = Instantiate(prefab);
            instance.transform.position = startPointPositionOffset;
            instance.SetActive(true);

            return instance;
        }
    }
}
