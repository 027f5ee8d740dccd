/*
 * Fires inspector-set events in Awake and Start, choosing the touch or non-touch set by
 * ApplicationConfig.IsTouchMode. Because that flag is a constant false, only the ifNotTouch events
 * run.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Common.Utils {
    internal class ExecuteTouchDependent : MonoBehaviour {
        [Serializable]  private class UnityEventsHolderHelper {
            [SerializeField] internal UnityEvent onAwake;
            [SerializeField] internal UnityEvent onStart;
        }

        [SerializeField] private UnityEventsHolderHelper ifTouch;
        [SerializeField] private UnityEventsHolderHelper ifNotTouch;

        /// <summary>
        /// Awake runs even while this component is disabled, as long as its GameObject is active;
        /// Start waits until the component is enabled.
        /// </summary>
        private void Awake () {
            if (ApplicationConfig.IsTouchMode) {
                ifTouch.onAwake?.Invoke();
            }
            else {
                ifNotTouch.onAwake?.Invoke();
            }
        }

        private void Start () {
            if (ApplicationConfig.IsTouchMode) {
                ifTouch.onStart?.Invoke();
            }
            else {
                ifNotTouch.onStart?.Invoke();
            }
        }
    }
}
