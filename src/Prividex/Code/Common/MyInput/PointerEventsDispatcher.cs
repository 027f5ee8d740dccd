/*
 * Enter and exit are passed straight on to their UnityEvents, which can be wired in the inspector
 * or through the properties. A press starts a coroutine that fires the long-press event after
 * longPressDelay seconds of scaled time. A release before then stops the coroutine, so no long
 * press fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Prividex.Code.Common.MyInput
{
    /// <summary>
    /// Turns the pointer events a UI element receives into enter, exit and long-press events.
    /// </summary>
    public class PointerEventsDispatcher : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float longPressDelay = 0.5f;
        [SerializeField] private UnityEvent onEnter = new UnityEvent();
        [SerializeField] private UnityEvent onExit = new UnityEvent();
        [SerializeField] private UnityEvent onLongPress = new UnityEvent();

        private Coroutine longPressCoroutine;

        public UnityEvent OnEnter => onEnter;
        public UnityEvent OnExit => onExit;
        public UnityEvent OnLongPress => onLongPress;

        public void OnPointerEnter(PointerEventData eventData) => onEnter.Invoke();

        public void OnPointerExit(PointerEventData eventData) => onExit.Invoke();

        public void OnPointerDown(PointerEventData eventData) => longPressCoroutine = StartCoroutine(DispatchLongPress());

        public void OnPointerUp(PointerEventData eventData)
        {
            // The null check covers a release that comes after the long press has already fired.
            if (longPressCoroutine != null) StopCoroutine(longPressCoroutine);
            longPressCoroutine = null;
        }

        private IEnumerator DispatchLongPress()
        {
            yield return new WaitForSeconds(longPressDelay);
            // Cleared before invoking, so a later pointer up has no finished coroutine to stop.
            longPressCoroutine = null;
            onLongPress.Invoke();
        }
    }
}
