/*
 * Moves the whatToDrag object with the mouse while a pointer is held on this component: pointer
 * down starts tracking, each Update adds the mouse's per-frame movement to its local position, and
 * pointer up, disable or destroy stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.Dragging
{
    [DisallowMultipleComponent]
    internal class MouseDragging: MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private GameObject whatToDrag;
        private bool dragging;
        private Vector3 lastPosition;
        private Transform targetTransform;

        protected void Awake()
        {
            targetTransform = whatToDrag.transform;
        }

        /// <summary>
        /// When the mouse pointer is hovering over this component, and a mouse button is clicked.
        /// </summary>
        /// <param name="eventData">Data about the event.</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            dragging = true;
            // Recording the start point keeps the first frame's change at zero, so nothing jumps.
            lastPosition = Input.mousePosition;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            dragging = false;
        }

        private void OnDestroy()
        {
            dragging = false;
        }

        private void OnDisable()
        {
            dragging = false;
        }

        public void Update()
        {
            if(dragging)
            {
                Vector3 positionChange = Input.mousePosition - lastPosition;
                // Pixel movement is added unscaled: 10 px right moves the target 10 local units
                // right.
                targetTransform.localPosition += positionChange;
                lastPosition = Input.mousePosition;
            }
        }
    }
}
