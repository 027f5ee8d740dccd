/*
 * Base component for UI elements that change the mouse cursor while hovered. On pointer enter it
 * asks the controller to show the subclass's Cursor, and on exit, disable or destroy it resets the
 * regular cursor to Default. The controller is resolved through the convergence in Start, so Start
 * must run before any pointer event reaches this component.
 */
using Prividex.Code.Common;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.MouseCursor
{
    public abstract class AbstractMouseCursorBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private AbstractConvergence convergence = null;

        private IMouseCursorController controller;
        
        protected EnumsAndConstants.MouseCursors Cursor;

        private bool isPointerOver;
        protected bool IsPointerOver
        {
            get => isPointerOver;
        }
        
        private void Start()
        {
            controller = convergence.Ask<IMouseCursorController>();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            Selectable selectable = GetComponent<Selectable>();

            // && binds tighter than ||, so elements without a Selectable always qualify, while a
            // Selectable must be both active and interactable.
            if (selectable == null || selectable.IsActive() && selectable.IsInteractable())
            {
                isPointerOver = true;
                ApplyCursor();
            }
        }

        protected virtual void ApplyCursor()
        {
            controller.SetRegularCursorTo(Cursor);
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            // fullyExited is false when the pointer only moves onto a child, so the cursor stays
            // until the pointer leaves the whole hierarchy.
            if (eventData.fullyExited && isPointerOver)
            {
                isPointerOver = false;
                controller.SetRegularCursorTo(EnumsAndConstants.MouseCursors.Default);
            }
        }

        /// <summary>
        /// Resets only if this element set the cursor, so disabling an element that is not hovered
        /// leaves another element's cursor alone.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (isPointerOver)
            {
                isPointerOver = false;
                controller.SetRegularCursorTo(EnumsAndConstants.MouseCursors.Default);
            }
        }

        private void OnDestroy()
        {
            if (isPointerOver)
            {
                isPointerOver = false;
                controller.SetRegularCursorTo(EnumsAndConstants.MouseCursors.Default);
            }
        }
    }
}
