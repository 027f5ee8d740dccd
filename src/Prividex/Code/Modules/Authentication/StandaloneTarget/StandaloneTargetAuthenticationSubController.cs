/*
 * Runs the standalone authentication step: on Awake it registers with the convergence object, and
 * on launch it asks that object for the UI manager, opens the authentication UI and tells it
 * whether the app is coming back from a restart. HandleRestartImminent writes a PlayerPrefs flag
 * that survives the restart, and LaunchAuthentication reads and clears it. When the UI reports the
 * main and statics host URLs, they are kept for the getters, authentication UIs are closed and
 * OnSuccess fires.
 */
using Prividex.Code.Modules.Authentication.Common;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using System;
using UnityEngine;

namespace Prividex.Code.Modules.Authentication.StandaloneTarget
{
    internal class StandaloneTargetAuthenticationSubController : MonoBehaviour, IAuthenticationSubController,
        IRestartImminentResponder
    {
        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence = default;

        [SerializeField]
        private StandaloneTargetAuthenticationUiMark authenticationUIPrefab = default;

        private string mainHostUrl = default;
        private string staticsHostUrl = default;

        private const string IsAfterRestart = "IsAfterRestart";

        public event Action OnSuccess;

        public string GetMainHostUrl() => mainHostUrl;

        public string GetStaticsHostUrl() => staticsHostUrl;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public void LaunchAuthentication()
        {
            bool afterRestart = default;
            // A missing key reads as 0, so a first launch counts as not after a restart; resetting
            // to 0 makes the flag apply to one launch only.
            if (PlayerPrefs.GetInt(IsAfterRestart) == 1)
            {
                afterRestart = true;
                PlayerPrefs.SetInt(IsAfterRestart, 0);
            }

            var uiManager = convergence.Ask<IUiManager>();
            var instance =
                uiManager.OpenUiByPrefab(authenticationUIPrefab)
                    .Instance;
            instance.Run((mainHostUrl, staticsHostUrl) =>
                {
                    this.mainHostUrl = mainHostUrl;
                    this.staticsHostUrl = staticsHostUrl;

                    uiManager.CloseUiInstancesByType(global::Prividex.Code.Modules.UI.Management.Abstractions.Uis.AUTHENTICATION);
                    OnSuccess?.Invoke();
                }, afterRestart);
        }

        public void HandleRestartImminent()
        {
            PlayerPrefs.SetInt(IsAfterRestart, 1);
        }
    }
}
