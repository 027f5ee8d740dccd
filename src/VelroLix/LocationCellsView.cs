/*
 * Builds and shows one location's hexagon grid from pooled instances. Initialize waits until the
 * location's LocationCellsRegister reports Done and then draws. It also redraws whenever the
 * editor flag changes after subscription. The first draw creates a 13×10 grid bound to graph
 * cells; later draws only re-apply visibility and collider masks for play or editor mode.
 * Deinitialize drops the subscriptions and hands the grid to a queued coroutine that returns the
 * hexagons to the pool a few columns per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Rendering;

namespace VelroLix
{
    /// <summary>
    /// Represents a view of the location on main map.
    /// </summary>
    public class LocationCellsView : MonoBehaviour, ILocationView
    {
        [SerializeField] private CellSurfaceTypeValue ShownCellsPlayMode;
        [SerializeField] private CellSurfaceTypeValue ShownCellsEditorMode;
        [SerializeField] private CellSurfaceTypeValue InteractableCells;
        [SerializeField] private GameObject _hexagonPrefab;
        [SerializeField] private GameObjectPoolContainer _gameObjectPool;
        [SerializeField] private MyGrid _hexagonsGrid;
        [SerializeField] private NewLocationGraphValue _mapGraph;
        [SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer;
        [SerializeField] private BoolReactiveStatefulValue _isEditor;

        /// <summary>
        /// Represents a view of the location on main map
        /// </summary>
        /// grid's index is [x][y] for catching hexagons
        /// <remarks>
        /// Be carefull: first is a width dimension of the grid, second is a height of the grid
        /// </remarks>
        GameObject[][] _hexagons;

        /// <summary>
        /// Subscriptions released in Deinitialize; only `_ct` and `_ct3` are ever assigned here.
        /// </summary>
        IDisposable _ct, _ct1, _ct2, _ct3;

        public LocationViewState State { get; private set; }

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            State = LocationViewState.WaitingForData;
            // The `??=` avoids subscribing again if Initialize is called twice.
            // ObserveEveryValueChanged checks the register's State on each frame, and the filter
            // lets a draw happen every time that state changes to Done.
            _ct ??= GetComponent<LocationCellsRegister>().ObserveEveryValueChanged(r => r.State).Where(s => s == LocationUtilityState.Done).Subscribe(_ => drawCells());
            // Skip(1) drops the first emission, so only later editor-flag changes cause a redraw.
            _ct3 ??= _isEditor.ReactiveValue.Skip(1).Subscribe(value =>
            {
                drawCells();
            });
        }

        private void drawCells()
        {
            // Requires LocationController and the graph value to be ready when the register
            // reports Done.
            var id = GetComponent<LocationController>().Id.Value;
            var graph = _mapGraph.Value;
            // The grid is created only when none exists, so repeated draws reuse the same
            // hexagons.
            _hexagons ??= initializeHexagonsGrid(id, graph);
            for (int i = 0; i < _hexagons.Length; i++)
            {
                for (int j = 0; j < _hexagons[i].Length; j++)
                {
                    var hexagon = _hexagons[i][j];
                    var controller = hexagon.GetComponent<HexagonController>();
                    // Editor and play mode use different surface masks for visibility.
                    controller.InitializeView(_isEditor.Value ? ShownCellsEditorMode.Value : ShownCellsPlayMode.Value);
                    // In the editor every cell can be clicked, whatever its surface; in play mode
                    // only the InteractableCells surfaces can.
                    controller.EnableColliderMaskwise(_isEditor.Value ? CellSurfaceType.Everything : InteractableCells.Value);
                }
            }
            State = LocationViewState.Showed;
        }

        /// <summary>
        /// Builds 13 columns by 10 rows, 130 hexagons, indexed [col][row] to match the local
        /// coordinates used for the graph lookup. Each hexagon is placed at its cell's global grid
        /// position with an identity local rotation and bound to that cell.
        /// </summary>
        private GameObject[][] initializeHexagonsGrid(int id, NewLocationGraph graph)
        {
            var hexgonsDrawSpecificator = new GameObject[13][];
            for (int col = 0; col < 13; col++)
            {
                hexgonsDrawSpecificator[col] = new GameObject[10];
                for (int row = 0; row < 10; row++)
                {
                    var hexagon = _gameObjectPool.Interface.GetNewInstanceOf(_hexagonPrefab);
                    var cell = graph.GetCellByCellLocalCoordinates(id, new Vector2Int(col, row));
                    _hexagonsGrid.PlaceOnGrid(cell.GlobalCoordinates, hexagon.transform);
                    hexagon.transform.localRotation = Quaternion.identity;
                    
                    var controller = hexagon.GetComponent<HexagonController>();
                    controller.Initialize(null, cell);

                    hexgonsDrawSpecificator[col][row] = hexagon;
                }
            }
            return hexgonsDrawSpecificator;
        }

        private void deinitializeHexagonsGrid(GameObject[][] hexagons)
        {
            for (int x = 0; x < hexagons.Length; x++)
            {
                for (int y = 0; y < hexagons[x].Length; y++)
                {
                    var hexagon = hexagons[x][y];
                    var controller = hexagon.GetComponent<HexagonController>();
                    controller.Deinitialize();
                    _hexagonsGrid.RemoveFromGrid(controller.transform);
                    _gameObjectPool.Interface.ReturnInstanceToPool(_hexagonPrefab, hexagon);
                }
            }
        }

        /// <summary>
        /// Same teardown as deinitializeHexagonsGrid, spread over frames. The counter is tested
        /// before incrementing, so with 13 columns it yields after column 0 and after column 10.
        /// </summary>
        private IEnumerator deinitializeHexagonsGridCoroutine( GameObject[][] hexagons)
        {
            var counter = 0;
            for (int x = 0; x < hexagons.Length; x++)
            {
                for (int y = 0; y < hexagons[x].Length; y++)
                {
                    var hexagon = hexagons[x][y];
                    var controller = hexagon.GetComponent<HexagonController>();
                    controller.Deinitialize();
                    _hexagonsGrid.RemoveFromGrid(controller.transform);
                    _gameObjectPool.Interface.ReturnInstanceToPool(_hexagonPrefab, hexagon);
                }
                if (counter++ % 10 == 0) 
                    yield return WaitTill.NextFrame;
            }
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            _ct?.Dispose();
            _ct1?.Dispose();
            _ct2?.Dispose();
            _ct3?.Dispose();
            if (_hexagons != null)
            {
                // The array is captured in a local before the field is cleared below, so the
                // queued coroutine still tears down the old grid while the field no longer refers
                // to it.
                var hexagons = _hexagons;
                _mainThreadTasksQueuer.ScheduleTask<Unit>(() => deinitializeHexagonsGridCoroutine(hexagons)).Subscribe();
            }
            _hexagons = null;
            State = LocationViewState.Disabled;
            _ct = null;
            _ct1 = null;
            _ct2 = null;
            _ct3 = null;
        }
    }
}
