/*
 * Keeps a desktop player's resolution consistent across full screen switches: entering full screen
 * applies the last entry of Screen.resolutions, and leaving it restores the last windowed size.
 * Start sets up this state and registers MyUpdate, which polls Screen and compares it with the
 * previous poll.
 */
using System.Linq;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;
using UnityEngine;
using UnityEngine.Scripting;

namespace Prividex.Code.Modules.FullScreenController
{
    partial class FullScreenController : ConvergedMonoBehaviour
    {
        void Start()
        {
            // An empty resolution list ends setup before MyUpdate is registered, so nothing else
            // runs.
            if (Screen.resolutions == null || !Screen.resolutions.Any())
            {
                return; // We're in WebGL
            }

            wasFullScreen = Screen.fullScreen;
            // A zero size means no windowed size is recorded yet, so the first exit from full
            // screen restores nothing.
            lastWindowSize = new Vector2Int();

            correctResolution = Screen.resolutions.Last();

            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                    break; // These are the only platforms where the code below works
                default:
                    return;
            }

            Convergence.Ask<IMyUpdateRegistry>()
                .RegisterUpdateFunction(MyUpdate);
        }

        void MyUpdate()
        {
            var isFullScreen = Screen.fullScreen;
            if (isFullScreen)
            {
                if (!wasFullScreen)
                {
                    // This runs only on the windowed-to-full-screen transition, not on every full
                    // screen poll.
                    Screen.SetResolution(correctResolution.width, correctResolution.height, true, 0);
                }
            }
            else
            {
                if (wasFullScreen && lastWindowSize.sqrMagnitude > 0)
                {
                    Screen.SetResolution(lastWindowSize.x, lastWindowSize.y, false);
                }

                // This is recorded on every windowed poll, so it tracks manual resizes too.
                lastWindowSize.x = Screen.width;
                lastWindowSize.y = Screen.height;
            }

            wasFullScreen = isFullScreen;
        }

        [Preserve]
        public void ToggleFullScreen()
        {
            // MyUpdate sees the change on its next run and adjusts the resolution.
            Screen.fullScreen = !Screen.fullScreen;
        }
    }
}
