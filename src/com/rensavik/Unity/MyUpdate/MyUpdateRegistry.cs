/*
 * Runs registered Action callbacks from a single Unity Update and LateUpdate loop, with a separate
 * list for each phase. Registration replaces the list with a copy before adding, so a callback
 * that registers another during a pass does not disturb that pass. The new callback first runs on
 * the next pass. Unregistration is deferred: the action goes onto a pending list and a flag is
 * set, the loop skips pending actions, and they are removed after the loop. Awake creates the
 * lists, so registration must not happen before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.MyUpdate.Abstractions;
using com.rensavik.Unity.Convergence.Abstractions;
using UnityEngine;
using UnityEngine.Events;

namespace com.rensavik.Unity.MyUpdate
{
    internal class MyUpdateRegistry : MonoBehaviour, IMyUpdateRegistry
    {
        [SerializeField]
        private AbstractConvergence convergence;

        [SerializeField]
        private UnityEvent doAfterAwake;

        private List<Action> registeredUpdateFunctions;
        private List<Action> registeredLateUpdateFunctions;
        private List<Action> pendingRemoveUpdateFunctions;
        private List<Action> pendingRemoveLateUpdateFunctions;

        private bool isUpdateRemovePending;
        private bool isLateUpdateRemovePending;

        private void Awake()
        {
            // Registration with the convergence happens before the lists exist; doAfterAwake fires
            // only after they are built, so its listeners can register callbacks.
            convergence.Register(this);

            registeredUpdateFunctions = new List<Action>();
            registeredLateUpdateFunctions = new List<Action>();
            pendingRemoveUpdateFunctions = new List<Action>();
            pendingRemoveLateUpdateFunctions = new List<Action>();
            doAfterAwake.Invoke();
        }

        private void OnDestroy()
        {
            // The null-conditional skips unregistering when no convergence is assigned.
            convergence?.Unregister(this);
        }

        public void RegisterUpdateFunction(Action updateFunction)
        {
            // Copying first means a foreach already running over the old list keeps enumerating
            // that unchanged instance instead of throwing on modification.
            registeredUpdateFunctions = registeredUpdateFunctions.ToList();
            registeredUpdateFunctions.Add(updateFunction);
        }

        public void UnregisterUpdateFunction(Action updateFunction)
        {
            pendingRemoveUpdateFunctions.Add(updateFunction);
            isUpdateRemovePending = true;
        }

        public void RegisterLateUpdateFunction(Action lateUpdateFunction)
        {
            registeredLateUpdateFunctions = registeredLateUpdateFunctions.ToList();
            registeredLateUpdateFunctions.Add(lateUpdateFunction);
        }

        public void UnregisterLateUpdateFunction(Action lateUpdateFunction)
        {
            pendingRemoveLateUpdateFunctions.Add(lateUpdateFunction);
            isLateUpdateRemovePending = true;
        }

        void Update()
        {
            foreach (var updateFunction in registeredUpdateFunctions)
            {
                if (isUpdateRemovePending)
                {
                    // This is checked for each item, so an action unregistered earlier in the same
                    // pass is skipped. For example, with A, B and C registered and B unregistering
                    // C, C does not run this frame.
                    if (!pendingRemoveUpdateFunctions.Contains(updateFunction))
                        updateFunction();
                }
                else
                {
                    updateFunction();
                }
            }
            if (isUpdateRemovePending)
            {
                foreach (var unregisterFunction in pendingRemoveUpdateFunctions)
                {
                    // Remove drops only the first matching entry, so an action registered twice
                    // needs two unregister calls.
                    registeredUpdateFunctions.Remove(unregisterFunction);
                }
                pendingRemoveUpdateFunctions.Clear();
                isUpdateRemovePending = false;
            }
        }

        void LateUpdate()
        {
            foreach (var lateUpdateFunction in registeredLateUpdateFunctions)
            {
                if (isLateUpdateRemovePending)
                {
                    if (!pendingRemoveLateUpdateFunctions.Contains(lateUpdateFunction))
                        lateUpdateFunction();
                }
                else
                {
                    lateUpdateFunction();
                }
            }

            // LateUpdate applies the same deferred removal as Update, using its own pending list
            // and flag.
            if (isLateUpdateRemovePending)
            {
                foreach (var unregisterFunction in pendingRemoveLateUpdateFunctions)
                {
                    registeredLateUpdateFunctions.Remove(unregisterFunction);
                }
                pendingRemoveLateUpdateFunctions.Clear();
                isLateUpdateRemovePending = false;
            }
        }
    }
}
