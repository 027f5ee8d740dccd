/*
 * Drags a RectTransform with the mouse between pointer down and pointer up. OnPointerDown records
 * the mouse position and the target's localPosition. Each FastUpdate while dragging moves the
 * target by the mouse delta, clamps its anchoredPosition to the borders for the chosen anchor type
 * and rounds it to whole units. OnPointerUp stops the drag and raises both finish notifications.
 * ResizableRectTransformBehaviour disables these components during a resize, and OnEnable then
 * clears any drag in progress.
 */
using Prividex.Code.Common.Interfaces;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VelroLix
{
    public class SimpleDragger : FastUpdatableMonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private RectTransform _target;

        [SerializeField]
        private UnityEvent _onDragFinish;

        
        [SerializeField]
        private Vector2IntValue _topLeftBorder;
        [SerializeField]
        private Vector2IntValue _bottomRightBorder;
        [SerializeField]
        private AchorType _achorType;

        private bool _dragging;

        private Vector3 _initialInput;
        private Vector3 _initialPos;
        private Vector3 _deltaPos;

        public event Action<Vector3> OnDragEnded;

        protected override void FastUpdate()
        {
            if (!_dragging)
            {
                return;
            }

            // The delta is in screen pixels and is added to localPosition without any scale
            // conversion; the result is rounded to whole numbers before the border clamp.
            _deltaPos = Input.mousePosition - _initialInput;
            Vector3 b = _initialPos + _deltaPos;
            b.z = 0f;
            _target.localPosition = new Vector3(Mathf.RoundToInt(b.x), Mathf.RoundToInt(b.y), 0f);

            switch (_achorType)
            {
                case AchorType.BottomLeft:
                    // Clamp for bottom-left anchoring: x is at least topLeft.x, y is at least
                    // bottomRight.y, and the far edges stay inside the parent. Example: parent
                    // width 1000, bottomRight.x 20 and sizeDelta.x 300 give a maximum x of 680.
                    // sizeDelta equals the size only when the anchors meet at one point.
                    if (_target.anchoredPosition.x < _topLeftBorder.Value.x)
                        _target.anchoredPosition = new Vector2(_topLeftBorder.Value.x, _target.anchoredPosition.y);
                    if (_target.anchoredPosition.y < _bottomRightBorder.Value.y)
                        _target.anchoredPosition =
                            new Vector2(_target.anchoredPosition.x, _bottomRightBorder.Value.y);

                    var maxOffset = _target.parent.GetComponent<RectTransform>().rect.width - _bottomRightBorder.Value.x - _target.sizeDelta.x;

                    if (_target.anchoredPosition.x > maxOffset)
                        _target.anchoredPosition = new Vector2(maxOffset, _target.anchoredPosition.y);

                    var maxOffsetY = _target.parent.GetComponent<RectTransform>().rect.height - _topLeftBorder.Value.y - _target.sizeDelta.y;

                    if (_target.anchoredPosition.y > maxOffsetY)
                        _target.anchoredPosition = new Vector2(_target.anchoredPosition.x, maxOffsetY);

                    break;
                case AchorType.BottomRight:

                    // Bottom-right anchoring measures x leftward as negative values, so the limits
                    // are mirrored: x is at most -bottomRight.x and at least -(parent width -
                    // topLeft.x - sizeDelta.x).
                    if (_target.anchoredPosition.x > _bottomRightBorder.Value.x * -1)
                        _target.anchoredPosition = new Vector2(_bottomRightBorder.Value.x * -1, _target.anchoredPosition.y);
                    if (_target.anchoredPosition.y < _bottomRightBorder.Value.y)
                        _target.anchoredPosition =
                            new Vector2(_target.anchoredPosition.x, _bottomRightBorder.Value.y);

                    var minOffset = -(_target.parent.GetComponent<RectTransform>().rect.width - _topLeftBorder.Value.x - _target.sizeDelta.x);


                    if (_target.anchoredPosition.x < minOffset)
                        _target.anchoredPosition = new Vector2(minOffset, _target.anchoredPosition.y);

                    var maxOffsetYY = _target.parent.GetComponent<RectTransform>().rect.height - _topLeftBorder.Value.y - _target.sizeDelta.y;

                    if (_target.anchoredPosition.y > maxOffsetYY)
                        _target.anchoredPosition = new Vector2(_target.anchoredPosition.x, maxOffsetYY);
                    break;
                // No clamp for Center; only the rounding below applies.
                case AchorType.Center:
                    break;
            }
            
            var newAnchoredPosition = _target.anchoredPosition;

            // Rounded again because the clamp limits may be fractional.
            _target.anchoredPosition = new Vector3(Mathf.RoundToInt(newAnchoredPosition.x), Mathf.RoundToInt(newAnchoredPosition.y), 0f);

        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Re-enabling starts with no drag in progress, so a drag interrupted by disabling is
            // dropped.
            this._dragging = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this._initialInput = Input.mousePosition;
            this._initialPos = this._target.localPosition;
            this._deltaPos = new Vector3();
            this._dragging = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this._dragging = false;
            this._onDragFinish.Invoke();
            // Passes the last unclamped mouse delta in screen pixels, not the distance the target
            // actually moved.
            OnDragEnded?.Invoke(_deltaPos);

        }
        
        [Serializable]
        public enum AchorType
        {
            BottomLeft,
            BottomRight,
            Center
        }
    }


}
