using com.rensavik.Unity.Converged;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.rensavik.Unity.MyUpdate
{
    partial class MyUpdateRegistry : ConvergedMonoBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            // Registering the same function twice makes it run twice per frame, and each
            // unregister removes only one occurrence.
            registeredUpdateFunctions = new List<Action>();
            registeredLateUpdateFunctions = new List<Action>();
        }

        /// <summary>
        /// Register a function to be called each frame
        /// </summary>
        /// <param name="updateFunction">The function to be called</param>
        public void RegisterUpdateFunction(Action updateFunction) => (registeredUpdateFunctions = registeredUpdateFunctions.ToList()).Add(updateFunction);

        /// <summary>
        /// Unregister the given function from being called each frame. In order to function
        /// correctly, the given <paramref name="updateFunction"/> must also be registered.
        /// </summary>
        /// <param name="updateFunction">The function to unregister</param>
        public void UnregisterUpdateFunction(Action updateFunction) => (registeredUpdateFunctions = registeredUpdateFunctions.ToList()).Remove(updateFunction);

        /// <summary>
        /// Register a function to be called at the end of each frame
        /// </summary>
        /// <param name="lateUpdateFunction">The function to be called</param>
        public void RegisterLateUpdateFunction(Action lateUpdateFunction) => (registeredLateUpdateFunctions = registeredLateUpdateFunctions.ToList()).Add(lateUpdateFunction);

        /// <summary>
        /// Unregister the given function from being called at the end of each frame. In order to function
        /// correctly, the given <paramref name="lateUpdateFunction"/> must also be registered.
        /// </summary>
        /// <param name="lateUpdateFunction">The function to unregister</param>
        public void UnregisterLateUpdateFunction(Action lateUpdateFunction) => (registeredLateUpdateFunctions = registeredLateUpdateFunctions.ToList()).Remove(lateUpdateFunction);

        /// <summary>
        /// Execute each update function every frame
        /// </summary>
        private void Update()
        {
            // The loop holds the list taken at its start, and every register or unregister swaps
            // in a fresh copy, so callbacks may change registrations mid-loop without invalidating
            // the enumerator. An addition runs from the next frame; a removed callback not yet
            // reached still runs this frame.
            foreach (Action updateFunction in registeredUpdateFunctions)
            {
                // An exception here, including from a registered null, ends the loop and skips the
                // remaining callbacks for this frame.
                updateFunction();
            }
        }

        /// <summary>
        /// Detect the end of each frame and execute each late update function
        /// </summary>
        private void LateUpdate()
        {
            // The same snapshot rule as Update applies: changes made while this loop runs take
            // effect next frame.
            foreach (Action lateUpdateFunction in registeredLateUpdateFunctions)
            {
                lateUpdateFunction();
            }
        }
    }
}
