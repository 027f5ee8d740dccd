/*
 * Lets the user select location objects by clicking, drag them with the mouse and nudge them with
 * the arrow keys. Every change goes through the editor connector; this component never moves a
 * transform itself. Run registers it as an editor handler and stores the objects list that clicks
 * are hit-tested against. The editor's callbacks then keep the selection, the edit mode and the
 * AABB setting current. Each frame either turns a fresh click into a select or deselect, or, while
 * something is selected, turns drags and held arrow keys into position or pivot deltas. Gizmo
 * visibility and the tracked position go out through UnityEvents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using static Prividex.Code.Modules.Locations.Objects.Abstractions.LocationsObjectUnderWorldPointStaticResolver;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal class LocationsEditorDirectSelectionAndMovement : MonoBehaviour, IObjectSelectionHandler, ILocationsEditorHandler, ISelectedObjectDeselectionHandler, ISelectedObjectPositionChangeHandler, IEditModeStateChangeHandler, IAabbToggleHandler
    {
        [SerializeField]
        private LocationsEditorConnector editorConnector;
        [SerializeField]
        private Camera cameraa;
        [SerializeField]
        private UnityEvent<bool> OnGizmoVisibilityChange;
        [SerializeField]
        private UnityEvent<Vector3> OnNewTrackingPosition;
        private Transform trackingTransform;
        /// <summary>
        /// Per-axis multipliers set by HandleMovementDirectionX and HandleMovementDirectionY. A
        /// nonzero value makes drags follow those axes from anywhere. Zero means free dragging,
        /// which must start on the object.
        /// </summary>
        private Vector2 direction;
        /// <summary>
        /// Cursor position from the last frame that had no fresh click. Drag deltas are measured
        /// from it.
        /// </summary>
        private Vector3 lastMouseScreenPosition;
        private List<ILocationsObject> runningLocationsObjects;
        private ILocationsObject selectedObject;
        /// <summary>
        /// Time of the latest arrow key press. It drives the 250 ms delay before a held key starts
        /// repeating.
        /// </summary>
        private DateTime arrowMovementStart;
        private bool isAabbOn;
        private LocationsEditorEditModes currentEditMode;

        /// <summary>
        /// Keeps the caller's list by reference, so objects the caller adds or removes later are
        /// included in hit tests.
        /// </summary>
        public void Run(List<ILocationsObject> runningLocationsObjects)
        {
            editorConnector.RegisterHandler(this);
            this.runningLocationsObjects = runningLocationsObjects;
            UpdateGizmoVisibility();
        }

        public void HandleObjectSelection(ILocationsObject locationsObject)
        {
            selectedObject = locationsObject;
            // Tracking the selected transform lets later position changes republish where the
            // gizmo belongs.
            trackingTransform = locationsObject.transform;
            UpdateGizmoVisibility();
            DispatchTrackingTransformPosition();
        }

        public void HandleSelectedObjectDeselection()
        {
            selectedObject = null;
            trackingTransform = null;
            // Clearing the axis choice means the next selection starts with free dragging.
            direction = Vector2.zero;
            UpdateGizmoVisibility();
        }

        public void HandleEditModeStateChange(LocationsEditorEditModes newEditMode)
        {
            currentEditMode = newEditMode;
            UpdateGizmoVisibility();
        }

        public void HandleSelectedObjectPositionChange()
        {
            DispatchTrackingTransformPosition();
        }

        private void Update()
        {
            var newMouseWindowsPosition = Input.mousePosition;
            // In None or Pivot mode, a fresh left click outside the UI picks the topmost object
            // under the cursor. The hit test uses bounding boxes when AABB display is on and exact
            // geometry otherwise. A click on empty space deselects.
            if ((currentEditMode == LocationsEditorEditModes.None || currentEditMode == LocationsEditorEditModes.Pivot) &&
                Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                var worldPoint = cameraa.ScreenToWorldPoint(newMouseWindowsPosition);
                var objectUnderPointer = LocationsObjectUnderWorldPointStaticResolver.GetTopLocationsObjectUnderWorldPoint2D(runningLocationsObjects, worldPoint, isAabbOn ? ResolverModes.AABB : ResolverModes.Geometry);

                if (objectUnderPointer != null)
                {
                    editorConnector.SelectObject(objectUnderPointer.Id);
                }
                else
                {
                    editorConnector.DeselectSelectedObject();
                }
            }
            else
            {
                // Without a selection, this branch only records the cursor position.
                if (selectedObject != null)
                {
                    if ((currentEditMode == LocationsEditorEditModes.None || currentEditMode == LocationsEditorEditModes.Pivot) && Input.GetMouseButton(0))
                    {
                        var mouseMovementDeltaScalar = newMouseWindowsPosition - lastMouseScreenPosition;
                        if (mouseMovementDeltaScalar != Vector3.zero)
                        {
                            if (selectedObject != null)
                            {
                                // A click frame skips the position update, so the first drag delta
                                // spans from the frame before the click.
                                var hasDirection = direction != Vector2.zero;
                                if (hasDirection)
                                {
                                    // Component-wise scaling: a delta of (5,3) with direction
                                    // (1,0) gives (5,0), so only x moves. This path doesn't
                                    // require the cursor to be over the object.
                                    var mouseMovementDeltaVector = (Vector2)mouseMovementDeltaScalar * direction;
                                    switch (currentEditMode)
                                    {
                                        case LocationsEditorEditModes.None:
                                            // FloorToInt rounds down, so a fractional delta such
                                            // as -0.5 becomes -1.
                                            editorConnector.MoveSelectedObjectByDelta(Vector2Int.FloorToInt(mouseMovementDeltaVector));
                                            break;
                                        case LocationsEditorEditModes.Pivot:
                                            editorConnector.MoveSelectedObjectPivotByDelta(Vector2Int.FloorToInt(mouseMovementDeltaVector));
                                            break;
                                    }
                                }
                                else
                                {
                                    // Free dragging moves the object only if the previous cursor
                                    // position was on it, so a drag that starts on empty space
                                    // does nothing. The test uses the same AABB or geometry mode
                                    // as selection.
                                    var lastMouseWorldPosition = cameraa.ScreenToWorldPoint(lastMouseScreenPosition);
                                    if (LocationsObjectUnderWorldPointStaticResolver.IsLocationsObjectUnderWorldPoint(selectedObject, lastMouseWorldPosition, isAabbOn ? ResolverModes.AABB : ResolverModes.Geometry))
                                    {
                                        switch (currentEditMode)
                                        {
                                            case LocationsEditorEditModes.None:
                                                editorConnector.MoveSelectedObjectByDelta(Vector2Int.FloorToInt(mouseMovementDeltaScalar));
                                                break;
                                            case LocationsEditorEditModes.Pivot:
                                                editorConnector.MoveSelectedObjectPivotByDelta(Vector2Int.FloorToInt(mouseMovementDeltaScalar));
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Each axis gets one step per frame, and opposite keys cancel: Left and Right
                    // together give x 0. Up is positive y.
                    var keyboardDeltaPosition = new Vector2Int
                    {
                        x = 
                            (Input.GetKey(KeyCode.LeftArrow) ? -1 : 0) +
                            (Input.GetKey(KeyCode.RightArrow) ? 1 : 0),
                        y =
                            (Input.GetKey(KeyCode.UpArrow) ? 1 : 0) +
                            (Input.GetKey(KeyCode.DownArrow) ? -1 : 0)
                    };
                    // Skipped while the EventSystem has any selected UI object, so arrow keys used
                    // by that UI don't also move the selection.
                    if (keyboardDeltaPosition != Vector2Int.zero && EventSystem.current.currentSelectedGameObject == null)
                    {
                        var wasArrowMovementStarted = 
                            Input.GetKeyDown(KeyCode.RightArrow) ||
                            Input.GetKeyDown(KeyCode.LeftArrow) ||
                            Input.GetKeyDown(KeyCode.UpArrow) ||
                            Input.GetKeyDown(KeyCode.DownArrow);
                        // A new press of any arrow moves one step at once and restarts the timer.
                        // After 250 ms of holding, a step happens every frame, so the repeat speed
                        // follows the frame rate.
                        if (wasArrowMovementStarted)
                        {
                            arrowMovementStart = DateTime.Now;
                            DoArrowMovement(keyboardDeltaPosition);
                        }
                        else
                        {
                            var durationMs = (DateTime.Now - arrowMovementStart).TotalMilliseconds;
                            if (durationMs >= 250)
                            {
                                DoArrowMovement(keyboardDeltaPosition);
                            }
                        }
                    }
                }
                // Updated even with no selection, so a drag on a new selection measures from a
                // recent position.
                lastMouseScreenPosition = newMouseWindowsPosition;
            }
        }

        /// <summary>
        /// Publishes the tracked transform's current world position through OnNewTrackingPosition.
        /// </summary>
        private void DispatchTrackingTransformPosition() => OnNewTrackingPosition.Invoke(trackingTransform.position);

        /// <summary>
        /// The gizmo shows only in None or Pivot mode with an object selected. Every selection or
        /// mode change calls this.
        /// </summary>
        private void UpdateGizmoVisibility() => OnGizmoVisibilityChange.Invoke((currentEditMode == LocationsEditorEditModes.None || currentEditMode == LocationsEditorEditModes.Pivot) && selectedObject != null);

        /// <summary>
        /// Sets one axis of the drag direction. Zero on both axes returns to free dragging.
        /// </summary>
        public void HandleMovementDirectionX(int value) => direction.x = value;

        public void HandleMovementDirectionY(int value) => direction.y = value;

        public void HandleAabbToggle(bool isAabbNowOn) => isAabbOn = isAabbNowOn;

        /// <summary>
        /// Pivot mode moves the pivot. Every other mode moves the object itself, including modes
        /// where mouse editing is off.
        /// </summary>
        private void DoArrowMovement(Vector2Int keyboardDeltaPosition)
        {
            switch (currentEditMode)
            {
                case LocationsEditorEditModes.Pivot:
                    editorConnector.MoveSelectedObjectPivotByDelta(keyboardDeltaPosition);
                    break;
                default:
                    editorConnector.MoveSelectedObjectByDelta(keyboardDeltaPosition);
                    break;
            }
        }
    }
}
