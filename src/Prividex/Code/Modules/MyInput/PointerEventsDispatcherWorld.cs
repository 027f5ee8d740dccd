/*
 * Turns primary mouse button input into down, up, click-or-tap and long-press events, polling once
 * per frame through an update registry fetched from the convergence object. Awake registers the
 * component with convergence, and Start fetches the registry and hooks the per-frame method into
 * it. A press starts a timed coroutine that raises long-press, and either releasing or moving past
 * the drag threshold stops it. Release raises click only when neither a long press nor a drag
 * happened, and OnDestroy undoes both registrations.
 */
using UnityEngine;
using UnityEngine.Events;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Modules.MyInput.Abstractions;

namespace Prividex.Code.Modules.MyInput
{
    internal class PointerEventsDispatcherWorld : MonoBehaviour, IPointerEventsDispatcherWorld
    {
        [SerializeField] AbstractConvergence convergence;
        [SerializeField] UnityEvent<PointerEventsDispatcherWorld> onAwake;
        /// <summary>
        /// Compared in squared form against the pixel distance from the press point, so with 10 a
        /// move of 6 and 8 pixels (36+64=100) starts a drag.
        /// </summary>
        [SerializeField] int dragThreshold = 10;
        [SerializeField] float longPressDelay = 0.5f;
        [SerializeField] UnityEvent onDown;
        [SerializeField] UnityEvent onUp;
        [SerializeField] UnityEvent onClickOrTap;
        [SerializeField] UnityEvent onLongPress;

        WaitForSeconds longPressWait;
        Coroutine longPressCoroutine;
        bool longPressDispatched;
        bool isDown;
        bool dragging;
        Vector2 pressPosition;
        Vector2 currentPointerPosition;

        public UnityEvent OnDown => onDown;
        public UnityEvent OnUp => onUp;
        public UnityEvent OnClickOrTap => onClickOrTap;
        public UnityEvent OnLongPress => onLongPress;

        IMyUpdateRegistry myUpdate;

        void Awake()
        {
            // Built once from longPressDelay, so changing the delay after Awake does not change
            // the long-press timing.
            longPressWait = new WaitForSeconds(longPressDelay);
            convergence.Register(this);
            onAwake.Invoke(this);
        }

        void Start()
        {
            myUpdate = convergence.Ask<IMyUpdateRegistry>();
            myUpdate.RegisterUpdateFunction(MyUpdate);
        }

        void MyUpdate()
        {
            currentPointerPosition = Input.mousePosition;

            if (Input.GetMouseButtonDown(0))
            {
                pressPosition = Input.mousePosition;
                isDown = true;
                onDown?.Invoke();
                longPressCoroutine = StartCoroutine(DispatchLongPress());
            }
            else if (Input.GetMouseButtonUp(0))
            {
                isDown = false;
                onUp?.Invoke();
                // This check has to run before CancelLongPressInvoke below, which clears
                // longPressDispatched.
                if (!longPressDispatched && !dragging)
                    onClickOrTap.Invoke();
                dragging = false;
                CancelLongPressInvoke();
            }
            else if (ShouldStartDrag())
            {
                dragging = true;
                // Stopping the pending long press here means it cannot fire mid-drag, and the
                // dragging flag also suppresses the click on release.
                CancelLongPressInvoke();
            }
        }

        bool ShouldStartDrag()
        {
            return isDown && !dragging
                && (pressPosition - currentPointerPosition).sqrMagnitude >= dragThreshold * dragThreshold;
        }

        System.Collections.IEnumerator DispatchLongPress()
        {
            yield return longPressWait;
            onLongPress.Invoke();
            // Set after the listeners run and kept until the next release or drag start clears it.
            longPressDispatched = true;
        }

        void CancelLongPressInvoke()
        {
            if (longPressCoroutine != null)
                StopCoroutine(longPressCoroutine);
            longPressDispatched = false;
        }

        void OnDestroy()
        {
            // If the object is destroyed before Start, myUpdate is still null and nothing was
            // registered with it.
            myUpdate?.UnregisterUpdateFunction(MyUpdate);
            myUpdate = null;
            convergence.Unregister(this);
        }
    }
}
