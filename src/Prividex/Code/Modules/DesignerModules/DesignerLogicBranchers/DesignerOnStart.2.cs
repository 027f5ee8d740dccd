/*
 * Invokes a designer-configured UnityEvent once, when Unity calls Start on this component.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
    internal class DesignerOnStart : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent onStart;

        private void Start()
        {
            onStart?.Invoke();
        }
    }
}
