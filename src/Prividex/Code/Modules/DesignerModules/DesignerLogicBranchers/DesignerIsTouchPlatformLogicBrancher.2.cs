/*
 * Compares each configured pair's touch flag with ApplicationConfig.IsTouchMode and invokes its
 * Action on a match, or its ElseAction otherwise, so each pair fires one of its two events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prividex.Code.Common;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
    internal class DesignerIsTouchPlatformLogicBrancher : MonoBehaviour
    {
        [Serializable]
        private class BoolActionPair
        {
            [SerializeField]
            internal bool IsTouchPlatform;
            [SerializeField]
            internal UnityEvent Action;
            [SerializeField]
            internal UnityEvent ElseAction;
        }

        [SerializeField]
        private bool performOnStart;
        [SerializeField]
        private List<BoolActionPair> actions;

        private void Start()
        {
            // Without performOnStart, nothing happens until Perform is called, for example from
            // another UnityEvent.
            if (performOnStart)
            {
                Perform();
            }
        }

        public void Perform()
        {
            PerformInner();
        }

        private void PerformInner()
        {
            foreach (var action in actions)
            {
                // Example: a pair with IsTouchPlatform false on a touch device runs its
                // ElseAction.
                if (action.IsTouchPlatform == ApplicationConfig.IsTouchMode)
                {
                    action.Action?.Invoke();
                }
                else
                {
                    action.ElseAction?.Invoke();
                }
            }
        }
    }
}
