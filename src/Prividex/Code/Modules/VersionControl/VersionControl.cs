using System;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.VersionControl.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.VersionControl
{
    /// <summary>
    /// The build's version from the player's version string: its digits as the number ("1.0.7" gives 107), the
    /// rest after them as the suffix. It is known at once, so it is ready on Awake.
    /// </summary>
    internal class VersionControl : MonoBehaviour, IVersionControl
    {
        [SerializeField] private AbstractConvergence convergence;

        public int ApplicationVersion { get; private set; }
        public string ApplicationVersionSuffix { get; private set; }
        public event Action OnReady;
        public bool IsReady { get; private set; }

        private void Awake()
        {
            var version = Application.version ?? "";
            var numberPart = new string(version.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            ApplicationVersion = int.TryParse(numberPart.Replace(".", ""), out var number) ? number : 0;
            ApplicationVersionSuffix = version.Substring(numberPart.Length);
            IsReady = true;
            convergence.Register(this);
            OnReady?.Invoke();
        }

        private void OnDestroy() => convergence?.Unregister(this);
    }
}
