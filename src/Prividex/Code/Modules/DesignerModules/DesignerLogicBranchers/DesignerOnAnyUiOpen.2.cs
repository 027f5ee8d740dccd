/*
 * Relays each UI-open notification from the IUiManager to a designer-set UnityEvent, subscribing
 * in Start and unsubscribing in OnDestroy.
 */
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
    internal class DesignerOnAnyUiOpen : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent onAnyUiOpen;

        private IUiManager uiManager;

        void Start()
        {
            // The screen argument is ignored; this subscription is removed when this component
            // is destroyed.
            uiManager = MainConvergence.Ask<IUiManager>();
            uiManager.OnUiOpen += HandleUiOpen;

        }

        void OnDestroy()
        {
            // The null check covers destruction before Start ran, when no manager was fetched.
            if (uiManager != null)
                uiManager.OnUiOpen -= HandleUiOpen;
        }

        private void HandleUiOpen(Uis _) => onAnyUiOpen?.Invoke();
    }
}
