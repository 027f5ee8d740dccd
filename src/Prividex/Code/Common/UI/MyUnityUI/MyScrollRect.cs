namespace Prividex.Code.Common.UI.MyUnityUI
{
    using System;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// A scroll rect that can be told to ignore dragging (while something is dragged over it) and
    /// tells when a drag begins on it and when the wheel scrolls it.
    /// </summary>
    public class MyScrollRect : ScrollRect, IBeginDragHandler, IScrollHandler
    {
        /// <summary>While set, a drag begun on the scroll rect is not taken.</summary>
        public bool IgnoreDragging { get; set; }

        public event Action OnMyBeginDrag;
        public event Action OnMyScrollWheel;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (IgnoreDragging) return;
            OnMyBeginDrag?.Invoke();
        }

        public virtual void OnScroll(PointerEventData data)
        {
            OnMyScrollWheel?.Invoke();
        }
    }
}
