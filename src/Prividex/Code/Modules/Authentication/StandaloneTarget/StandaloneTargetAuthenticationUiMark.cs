/*
 * Ties an authentication UI config to its instance component, which the sub-controller reads after
 * opening this prefab and then runs.
 */
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    internal class StandaloneTargetAuthenticationUiMark : AbstractUiConfig
    {
        [SerializeField]
        private StandaloneTargetAuthenticationInstance instance = default;

        internal StandaloneTargetAuthenticationInstance Instance => instance;
    }
}
