/*
 * Unity component that registers itself with a serialized convergence object while alive and
 * exposes a random Guid created once in Awake.
 */
using Prividex.Code.Modules.Guid.Abstractions;
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.Guid
{
    internal class GuidProvider : MonoBehaviour, IGuidProvider
    {
        [SerializeField] private AbstractConvergence convergence;

        private System.Guid guid;

        private void Awake()
        {
            this.convergence.Register(this);
            this.guid = System.Guid.NewGuid();
        }

        private void OnDestroy()
        {
            this.convergence?.Unregister(this);
        }

        /// <summary>
        /// Returns the same value on every call for this instance; each instance draws its own.
        /// </summary>
        public System.Guid GetRuntimeWideGuid() => this.guid;
    }
}
