/*
 * Hands out the camera assigned in the inspector through IMainCameraGetter, registering with
 * convergence in Awake and unregistering on destroy.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace Prividex.Code.Modules.MainModule
{
    internal class MainCameraGetter : MonoBehaviour, IMainCameraGetter
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private Camera mainCamera;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        /// <summary>
        /// Returns the serialized reference as is, null when none is assigned.
        /// </summary>
        public Camera GetMainCamera() => mainCamera;
    }
}
