/*
 * Binds one pooled hexagon to a graph cell and controls whether it is visible and clickable.
 * Initialize takes the cell from the first argument and passes its identity to the view and the
 * child CellClickDetector. It also subscribes to the grid on/off value. LocationCellsView then
 * calls InitializeView and EnableColliderMaskwise with surface-type masks. The last mask is
 * stored, so toggling the grid can re-evaluate visibility without the caller. Deinitialize undoes
 * all of this before the object goes back to the pool.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class HexagonController : MonoBehaviour, IService
    {
        public NewLocationGraph.Cell Cell { get; private set; }

        [SerializeField] private MeshRenderer _renderer;
        [SerializeField] private Collider _collider;
        [SerializeField] private BoolReactiveStatefulValue _gridIsOn;
        [SerializeField] private HexagonView _view;

        IDisposable _gridIsOnCT;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The first argument must be a NewLocationGraph.Cell; a missing or different argument
            // throws here.
            Cell = (NewLocationGraph.Cell)arguments[0];
            _view.Cell = Cell;
            var cellClickDetector = GetComponentInChildren<CellClickDetector>();
            cellClickDetector.Index = Cell.Index;
            cellClickDetector.LocationId = Cell.LocationId;
            cellClickDetector.LocalCoordinates = Cell.LocalCoordinates;
            cellClickDetector.GlobalCoordinates = Cell.GlobalCoordinates;
            
            // Re-applies the stored mask whenever the grid value emits, so the renderer follows
            // the grid toggle.
            _gridIsOnCT = _gridIsOn.ReactiveValue.Subscribe(value =>
            {
                InitializeView(_lastMask);
            });
            _view.Initialize();
            onFinishCallback?.Invoke();
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            _view.Deinitialize();
            Cell = null;
            _lastMask = CellSurfaceType.Nothing;
            _gridIsOnCT?.Dispose();
            _gridIsOnCT = null;
            var cellClickDetector = GetComponentInChildren<CellClickDetector>();
            cellClickDetector.Index = 0;
            cellClickDetector.LocationId = 0;
            cellClickDetector.LocalCoordinates = default;
            cellClickDetector.GlobalCoordinates = default;
            _renderer .enabled = false;
            _collider.enabled = false;
            onFinishCallback?.Invoke();
        }

        /// <summary>
        /// Mask from the most recent InitializeView call, kept for re-evaluation when the grid is
        /// toggled; it is reset to Nothing on deinitialize.
        /// </summary>
        CellSurfaceType _lastMask;

        /// <summary>
        /// The renderer is shown only if the grid is on and the mask shares at least one flag with
        /// the cell's surface type. With the mask set to A|B and a cell of type B, the AND is
        /// non-zero and the hexagon shows. With the grid off, it is always hidden.
        /// </summary>
        internal void InitializeView(CellSurfaceType mask)
        {
            _lastMask = mask;
            if (_gridIsOn.Value)
                _renderer.enabled = (mask & Cell.SurfaceType) != 0;
            else
                _renderer.enabled = false;
        }

        /// <summary>
        /// The collider follows the same overlap rule, ignoring the grid toggle, so only cells
        /// whose surface type is in the mask receive pointer events.
        /// </summary>
        internal void EnableColliderMaskwise(CellSurfaceType mask)
        {
            _collider.enabled = (mask & Cell.SurfaceType) != 0;
        }
    }
}
