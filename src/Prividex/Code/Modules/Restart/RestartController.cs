/*
 * Restarts the application, reached through both the restart interface and the button trigger.
 * Holding Control on Windows chooses a hard restart: responders are notified, a starter executable
 * beside the data folder is launched and the current process is killed. Any other case asks the
 * soft-restart responders to reset in place.
 */
using System;
using System.Diagnostics;
using System.IO;
using Prividex.Code.Common.Abstractions.UI.Frame;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;

namespace Prividex.Code.Modules.Restart
{
    internal class RestartController : MonoBehaviour, IRestartButtonTriggerResponder, IRestart
    {
        /// <summary>
        /// Registration here and removal in OnDestroy keep this component registered only while it
        /// exists.
        /// </summary>
        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        public void Restart() => RespondToRestartButtonTrigger();

        public void RespondToRestartButtonTrigger()
        {
            // The key state is read when the trigger fires, so Control must be held at that
            // moment.
            if ((Application.platform == UnityEngine.RuntimePlatform.WindowsEditor || Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer) &&
                (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
            {
                PerformHardRestart();
            }
            else
            {
                PerformSoftRestart();
            }
        }

        private static void PerformSoftRestart()
        {
            MainConvergence
                .AskAll<ISoftRestartInstructionResponder>()
                .ForEach(responder => responder.RespondToSoftRestartInstruction());
        }

        private static void PerformHardRestart()
        {
            MainConvergence
                .AskAll<IRestartImminentResponder>()
                .ForEach(responder => responder.HandleRestartImminent());

            // In the editor only the notification runs, and nothing is launched or killed.
            if (Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
            {
                return;
            }

            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(Application.dataPath, "..", "TeknomagicStarter.exe"),
                    UseShellExecute = true
                }
            };

            try
            {
                process.Start();

                // The kill only follows a successful Start; if Start throws, the error is logged
                // and this process keeps running.
                Process.GetCurrentProcess().Kill();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
