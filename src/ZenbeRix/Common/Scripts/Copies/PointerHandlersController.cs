/*
 * Forwards Unity's pointer enter, exit, click, down and up events on this object to Action
 * properties that other code assigns at runtime. Each handler ignores the event data and invokes
 * its matching property. A null property makes that event do nothing, and assigning a property
 * replaces the earlier callback rather than adding to it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenbeRix.Common.Scripts
{
    public class PointerHandlersController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Action PointerEnterHandler { get; set; } = null;
        public Action PointerExitHandler { get; set; } = null;
        public Action PointerClickHandler { get; set; } = null;
        public Action PointerDownHandler { get; set; } = null;
        public Action PointerUpHandler { get; set; } = null;

        public void OnPointerClick(PointerEventData eventData) => PointerClickHandler?.Invoke();
        public void OnPointerEnter(PointerEventData eventData) => PointerEnterHandler?.Invoke();
        public void OnPointerExit(PointerEventData eventData) => PointerExitHandler?.Invoke();
        public void OnPointerDown(PointerEventData eventData) => PointerDownHandler?.Invoke();
        public void OnPointerUp(PointerEventData eventData) => PointerUpHandler?.Invoke();
    }
}
