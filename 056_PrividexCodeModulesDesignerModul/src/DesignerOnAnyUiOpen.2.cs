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

        void Start()
        {
            // The screen argument is ignored; this subscription is never removed, so it lasts as
            // long as the UI manager.
            MainConvergence.Ask<IUiManager>().OnUiOpen += _ => onAnyUiOpen?.Invoke();

        }
    }
}
