using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    /// <summary>
    /// The gates the sign-in screen talks to: the scripts gate (login, registration, game data), the statics gate
    /// (images) and the hardcoded gate of the social sign-in. They are settings of the scene object.
    /// </summary>
    internal class GatesUrlsProvider : MonoBehaviour, IGatesUrlsProvider
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private string scriptsGateUrl;
        [SerializeField] private string staticsGateUrl;
        [SerializeField] private string hardcodedGateUrl;

        public event Action OnReady;

        public bool IsReady { get; private set; }

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public void ReadyUp()
        {
            IsReady = true;
            OnReady?.Invoke();
        }

        public string GetHardcodedGateUrl() => hardcodedGateUrl;

        public string GetScriptsGateUrl() => scriptsGateUrl;

        public string GetStaticsGateUrl() => staticsGateUrl;
    }
}
