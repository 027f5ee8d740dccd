/*
 * Unity UI component that forwards the EventSystem's pointer enter, exit, click, down and up
 * events to assignable Action callbacks, dropping the PointerEventData. Each callback is optional,
 * and an unassigned one turns its event into a no-op. The component only receives events while the
 * scene has an EventSystem and this object can be hit by a raycast.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenbeRix.Common.Scripts
{
    public class PointerHandlersController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Assigning one of these properties replaces the previous handler. Use += on the property
        /// to keep the existing handler as well.
        /// </summary>
        public Action PointerEnterHandler { get; set; }
        public Action PointerExitHandler { get; set; }
        public Action PointerClickHandler { get; set; }
        public Action PointerDownHandler { get; set; }
        public Action PointerUpHandler { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            PointerClickHandler?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PointerEnterHandler?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PointerExitHandler?.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            PointerDownHandler?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            PointerUpHandler?.Invoke();
        }
    }
}
