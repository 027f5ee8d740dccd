/*
 * Turns left-mouse input into click and drag calls on editor views under the cursor. A press
 * raycasts and picks one hit view, cycling through overlapping views on successive presses. While
 * the button is held, moving past a pixel threshold from the press point starts a drag, and after
 * that the offset is reported every frame. Release ends the drag or, if the threshold was never
 * passed, clicks the view. A press while the mouse is over IMGUI cancels the current interaction.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix
{
    public class ObjectsViewsEditorInputModule : FastUpdatableMonoBehaviour
    {
        [SerializeField] private BoolValue _mouseIsOverImgui;
        
        /// <summary>
        /// Screen-pixel distance from the press point, compared with the magnitude of the mouse
        /// delta.
        /// </summary>
        private float _dragThreshold = 5f;
        
        private LoadableGraphicObjectEditorView _currentlyDown;
        private Vector2Int _initialMouseCoordinates;
        private bool _thresholdOvercome;

        /// <summary>
        /// Index of the hit view to pick on the next press, so repeated presses on stacked views
        /// choose different ones. With three views, presses pick 0, 1, 2, then wrap to 0.
        /// </summary>
        private int _lastClickedIndex;

        protected override void FastUpdate()
        {
            if (Input.GetMouseButtonDown((int)PointerEventData.InputButton.Left))
            {
                if (_mouseIsOverImgui.Value)
                {
                    // The drag is ended before the reference is dropped, so the view does not stay
                    // in its dragging state.
                    if (_thresholdOvercome)
                    {
                        _currentlyDown.OnDragEnd();
                        _thresholdOvercome = false;
                    }

                    _currentlyDown = null;
                }
                else if (_currentlyDown == null)
                {
                    var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit[] raycastHits = Physics.RaycastAll(ray);
                    LoadableGraphicObjectEditorView[] views = raycastHits
                        .Where(h => h.transform.GetComponent<LoadableGraphicObjectEditorView>() != null)
                        .Select(h => h.transform.GetComponent<LoadableGraphicObjectEditorView>()).ToArray();

                    if (views.Length == 0)
                        return;

                    // Resets when the index falls outside this press's hit list, for example a
                    // stored 3 against two views.
                    if (!(views.Length > _lastClickedIndex))
                        _lastClickedIndex = 0;

                    _currentlyDown = views[_lastClickedIndex++];
                    // The press point is truncated to whole pixels; every later delta is measured
                    // from here.
                    _initialMouseCoordinates = new Vector2Int((int)Input.mousePosition.x, (int)Input.mousePosition.y);
                    _thresholdOvercome = false;
                }
                else
                {
                    // Reached when a press arrives while a view is still held, and handled like a
                    // held-button frame.
                    Vector2Int newMouseCoordinates = new Vector2Int((int)Input.mousePosition.x, (int)Input.mousePosition.y);
                    Vector2Int deltaMouseCoordinates = newMouseCoordinates - _initialMouseCoordinates;

                    if (_thresholdOvercome)
                    {
                        // The delta is the total offset from the press point, not movement since
                        // the last frame.
                        _currentlyDown.OnDrag(deltaMouseCoordinates);
                    }
                    else if (deltaMouseCoordinates.magnitude > _dragThreshold)
                    {
                        _thresholdOvercome = true;
                        _currentlyDown.OnDragStart();
                    }
                }
            }
            else if (Input.GetMouseButton((int)PointerEventData.InputButton.Left))
            {
                if (_currentlyDown != null)
                {
                    Vector2Int newMouseCoordinates = new Vector2Int((int)Input.mousePosition.x, (int)Input.mousePosition.y);
                    Vector2Int deltaMouseCoordinates = newMouseCoordinates - _initialMouseCoordinates;

                    if (_thresholdOvercome)
                    {
                        _currentlyDown.OnDrag(deltaMouseCoordinates);
                    }
                    else if (deltaMouseCoordinates.magnitude > _dragThreshold)
                    {
                        _thresholdOvercome = true;
                        _currentlyDown.OnDragStart();
                    }
                }
            }
            else if (Input.GetMouseButtonUp((int)PointerEventData.InputButton.Left))
            {
                if (_currentlyDown != null)
                {
                    if (_thresholdOvercome)
                    {
                        _currentlyDown.OnDragEnd();
                        _thresholdOvercome = false;
                    }
                    else
                    {
                        // A release without crossing the threshold counts as a click, even if the
                        // mouse moved a few pixels.
                        _currentlyDown.Click();
                    }

                    _currentlyDown = null;
                    // Clearing the reference lets the next press run a new raycast.
                    _initialMouseCoordinates = default;
                }
            }
        }
    }
}
