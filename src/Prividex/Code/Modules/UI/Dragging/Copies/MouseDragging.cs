/*
 * Moves a transform with the mouse while a pointer is held on this object: pointer down starts
 * tracking, each Update adds the mouse movement, and pointer up, disable or destroy stop it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.Dragging
{
    internal partial class MouseDragging : MonoBehaviour
    {
        #region ---------------------------------------- Private Methods ---------------------------------------

        protected void Awake()
        {
            targetTransform = whatToDrag.transform;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            dragging = true;
            // Starting from the current mouse position means the first frame moves nothing.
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

        #endregion

        public void Update()
        {
            if (dragging)
            {
                // The screen-pixel delta goes straight into the local position, so moving from
                // (100,50) to (110,45) shifts the target by (10,-5,0).
                var delta = (Input.mousePosition - lastPosition);
                targetTransform.localPosition += delta;
                lastPosition = Input.mousePosition;
            }
        }
    }
}
