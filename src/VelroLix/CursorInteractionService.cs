/*
 * Relays four reactive cell-coordinate streams into inspector-configured UnityEvents: mouse down
 * and mouse over, each in global and local grid coordinates. Initialize subscribes each stream to
 * its matching event, and Deinitialize disposes the subscriptions.
 */
using UnityEngine;
using UniRx;

namespace VelroLix
{
    public class CursorInteractionService : MonoBehaviour, IService
    {
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownGlobalGridCoords;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalGridCoords;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownLocalGridCoords;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverLocalGridCoords;
        [SerializeField] private Vector2IntUnityEvent _onCellMouseDownGlobalGridCoords;
        [SerializeField] private Vector2IntUnityEvent _onCellMouseOverGlobalGridCoords;
        [SerializeField] private Vector2IntUnityEvent _onCellMouseDownLocalGridCoords;
        [SerializeField] private Vector2IntUnityEvent _onCellMouseOverLocalGridCoords;
        [SerializeField] private bool                 _verbose;
        [SerializeField] private BoolValue            _verboseValue;


        /// <summary>
        /// Subscription handles. A null handle means that stream is not currently forwarded.
        /// </summary>
        private System.IDisposable    _cellMouseDownGlobalGridCoordsCT;
        private System.IDisposable    _cellMouseOverGlobalGridCoordsCT;
        private System.IDisposable    _cellMouseDownLocalGridCoordsCT;
        private System.IDisposable    _cellMouseOverLocalGridCoordsCT;


        public void Initialize(System.Action onFinishCallback = null, params object[] arguments)
        {
            // Each stream is forwarded to the event of the same kind and space. The null guards
            // keep a second Initialize from adding duplicate forwarding.
            if (_cellMouseDownGlobalGridCoordsCT == null) _cellMouseDownGlobalGridCoordsCT = _cellMouseDownGlobalGridCoords.ReactiveValue.Subscribe((value) => _onCellMouseDownGlobalGridCoords.Invoke(value));
            if (_cellMouseOverGlobalGridCoordsCT == null) _cellMouseOverGlobalGridCoordsCT = _cellMouseOverGlobalGridCoords.ReactiveValue.Subscribe((value) => _onCellMouseOverGlobalGridCoords.Invoke(value));
            if (_cellMouseDownLocalGridCoordsCT == null) _cellMouseDownLocalGridCoordsCT = _cellMouseDownLocalGridCoords.ReactiveValue.Subscribe((value) => _onCellMouseDownLocalGridCoords.Invoke(value));
            if (_cellMouseOverLocalGridCoordsCT == null) _cellMouseOverLocalGridCoordsCT = _cellMouseOverLocalGridCoords.ReactiveValue.Subscribe((value) => _onCellMouseOverLocalGridCoords.Invoke(value));

            if (_verbose || _verboseValue.Value) Debug.LogError("CursorInteractionService initialized.");
            onFinishCallback?.Invoke();
        }

        public void Deinitialize(System.Action onFinishCallback = null, params object[] arguments)
        {
            // Nulling each handle after disposal lets a later Initialize subscribe again.
            _cellMouseDownGlobalGridCoordsCT?.Dispose();
            _cellMouseDownGlobalGridCoordsCT = null;

            _cellMouseOverGlobalGridCoordsCT?.Dispose();
            _cellMouseOverGlobalGridCoordsCT = null;

            _cellMouseDownLocalGridCoordsCT?.Dispose();
            _cellMouseDownLocalGridCoordsCT = null;

            _cellMouseOverLocalGridCoordsCT?.Dispose();
            _cellMouseOverLocalGridCoordsCT = null;

            if (_verbose || _verboseValue.Value) Debug.LogError("CursorInteractionService deinitialized.");
            onFinishCallback?.Invoke();
        }
    }
}
