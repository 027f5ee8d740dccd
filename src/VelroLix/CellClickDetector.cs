/*
 * Turns EventSystem pointer events on one grid cell into published values that other code can
 * observe. For click, down and up it publishes the cell's global and local grid coordinates, world
 * position, rotation, location id and index, on separate left-button and right-button channels.
 * Hovering starts a per-frame stream of the same data, and leaving the cell stops it and publishes
 * one exit set. The cell identity properties are assigned from outside, by HexagonController.
 * Every handler except exit does nothing while `_mouseIsOverImgui` is true. Returning the object
 * to a pool ends an active hover as if the pointer had left.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix
{
    public class CellClickDetector : MonoBehaviour ,
        IPointerClickHandler,
        IPointerEnterHandler,
        IPointerExitHandler,
        IPointerUpHandler,
        IPointerDownHandler,
        IPoolObject
    {
        /// <summary>
        /// Cell identity published with every event; it stays at whatever was last assigned, and is
        /// zero or default after HexagonController.Deinitialize.
        /// </summary>
        public int LocationId { get; set; }
        public int Index { get; set; }
        public Vector2Int LocalCoordinates { get; set; }
        public Vector2Int GlobalCoordinates { get; set; }

        /// <summary>
        /// When true, pointer input is being taken by the immediate-mode GUI, so enter, click, down
        /// and up publish nothing.
        /// </summary>
        [SerializeField] private BoolValue _mouseIsOverImgui;

        /// <summary>
        /// Each group of six channels covers one event kind and button. A publish only sends the
        /// current values; no state is kept here.
        /// </summary>
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseClickGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseClickWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseClickLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseClickIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseClickLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseClickWorldRotation; 
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightClickGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightClickWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseRightClickLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseRightClickIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightClickLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightClickWorldRotation;
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseOverWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseOverLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseOverIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseOverWorldRotation;
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseDownWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseDownLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseDownIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseDownWorldRotation;
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightDownGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightDownWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseRightDownLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseRightDownIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightDownLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightDownWorldRotation;
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseUpGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseUpWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseUpLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseUpIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseUpLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseUpWorldRotation;
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightUpGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightUpWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseRightUpLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseRightUpIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightUpLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightUpWorldRotation;
        
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseExitGlobalGridCoords;
        [SerializeField] private Vector3ReactiveStatelessValue _cellMouseExitWorldPos;
        [SerializeField] private IntReactiveStatelessValue _cellMouseExitLocationIdValue;
        [SerializeField] private IntReactiveStatelessValue _cellMouseExitIndex;
        [SerializeField] private Vector2IntReactiveStatelessValue _cellMouseExitLocalGridCoordsValue;
        [SerializeField] private QuaternionReactiveStatelessValue _cellMouseExitWorldRotation;

        /// <summary>
        /// Subscription to the per-frame hover stream. Non-null means a hover is active, which
        /// OnBeforeReturnToPool checks.
        /// </summary>
        IDisposable _ct;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_mouseIsOverImgui.Value) return;
            // Only the left and right buttons publish; a middle-button click is ignored.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _cellMouseClickGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseClickWorldPos.Publish(transform.position);
                _cellMouseClickLocationIdValue.Publish(LocationId);
                _cellMouseClickLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseClickWorldRotation.Publish(transform.rotation);
                _cellMouseClickIndex.Publish(Index);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                _cellMouseRightClickGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseRightClickWorldPos.Publish(transform.position);
                _cellMouseRightClickLocationIdValue.Publish(LocationId);
                _cellMouseRightClickLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseRightClickWorldRotation.Publish(transform.rotation);
                _cellMouseRightClickIndex.Publish(Index);
            }

        }

        bool _isInside;
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_mouseIsOverImgui.Value) return;
            // Disposing any earlier stream first keeps at most one per-frame publisher alive, even
            // if enter fires twice without an exit.
            _ct?.Dispose();
            // Publishes the hover set on every frame rather than once, so listeners keep receiving
            // the cell's current transform while the pointer stays on it.
            _ct = Observable.EveryUpdate().Subscribe(t =>
            {
                _cellMouseOverGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseOverWorldPos.Publish(transform.position);
                _cellMouseOverLocationIdValue.Publish(LocationId);
                _cellMouseOverLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseOverWorldRotation.Publish(transform.rotation);
                _cellMouseOverIndex.Publish(Index);
            });

        }

        /// <summary>
        /// The default null lets pool code call this without an event. The parameter is never read,
        /// and the imgui flag is not checked, so exit data is published whenever this runs.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData = null)
        {
            _ct?.Dispose();
            // Clearing the field marks the hover as ended, so a later return to the pool will not
            // publish exit a second time.
            _ct = null;
            _cellMouseExitGlobalGridCoords.Publish(GlobalCoordinates);
            _cellMouseExitWorldPos.Publish(transform.position);
            _cellMouseExitLocationIdValue.Publish(LocationId);
            _cellMouseExitLocalGridCoordsValue.Publish(LocalCoordinates);
            _cellMouseExitWorldRotation.Publish(transform.rotation);
            _cellMouseExitIndex.Publish(Index);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_mouseIsOverImgui.Value) return;
            // The button rules are the same as for click; buttons other than left and right are
            // ignored.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _cellMouseUpGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseUpWorldPos.Publish(transform.position);
                _cellMouseUpLocationIdValue.Publish(LocationId);
                _cellMouseUpLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseUpWorldRotation.Publish(transform.rotation);
                _cellMouseUpIndex.Publish(Index);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                _cellMouseRightUpGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseRightUpWorldPos.Publish(transform.position);
                _cellMouseRightUpLocationIdValue.Publish(LocationId);
                _cellMouseRightUpLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseRightUpWorldRotation.Publish(transform.rotation);
                _cellMouseRightUpIndex.Publish(Index);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_mouseIsOverImgui.Value) return;
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _cellMouseDownGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseDownWorldPos.Publish(transform.position);
                _cellMouseDownLocationIdValue.Publish(LocationId);
                _cellMouseDownLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseDownWorldRotation.Publish(transform.rotation);
            
                _cellMouseDownIndex.Publish(Index);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                _cellMouseRightDownGlobalGridCoords.Publish(GlobalCoordinates);
                _cellMouseRightDownWorldPos.Publish(transform.position);
                _cellMouseRightDownLocationIdValue.Publish(LocationId);
                _cellMouseRightDownLocalGridCoordsValue.Publish(LocalCoordinates);
                _cellMouseRightDownWorldRotation.Publish(transform.rotation);
            
                _cellMouseRightDownIndex.Publish(Index);
            }
        }

        public void OnBeforeExitPool()
        {
            
        }

        /// <summary>
        /// A cell that goes back to the pool while hovered would otherwise keep publishing hover
        /// data every frame, and listeners would never get an exit.
        /// </summary>
        public void OnBeforeReturnToPool()
        {
            if(_ct != null)
            {
                OnPointerExit(null);
            }
        }

        public void OnAfterCreatedInPool()
        {
            
        }
    }
}
