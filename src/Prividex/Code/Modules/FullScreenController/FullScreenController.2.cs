/*
 * On desktop players, a per-frame update watches for full-screen changes. It forces the last
 * listed resolution when entering full screen and restores the remembered window size when leaving
 * it; ToggleFullScreen only flips the flag.
 */
using System.Linq;
using FullScreen.Abstractions;
using UnityEngine;
using com.rensavik.Unity.Converged;
/* 
    Summary: Keeps the resolution right when switching between full screen and window mode on desktop.
 */

namespace Prividex.Code.Modules.FullScreenController
{
    partial class FullScreenController : ConvergedMonoBehaviour
    {
        void Start()
        {
            // With no reported resolutions, Start does nothing and MyUpdate is never registered.
            if(Screen.resolutions != null && Screen.resolutions.Any())
            {
                this.wasFullScreen = Screen.fullScreen;
                // A zero size means no windowed size has been recorded yet, so MyUpdate skips
                // restoring until one is.
                this.lastWindowSize = new Vector2Int();
                this.correctResolution = Screen.resolutions.Last();

                switch(Application.platform)
                {
                    case RuntimePlatform.LinuxPlayer:
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.WindowsPlayer:
                        this.Convergence.Ask<com.rensavik.Unity.MyUpdate.Abstractions.IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
                        break;
                }
            }
        }

        void MyUpdate()
        {
            bool isFullScreen = Screen.fullScreen;

            if(isFullScreen)
            {
                // Runs only on the frame the mode changes to full screen.
                if(!wasFullScreen)
                {
                    Screen.SetResolution(correctResolution.width, correctResolution.height, true);
                }
            }
            else
            {
                if(wasFullScreen && lastWindowSize.sqrMagnitude > 0)
                {
                    Screen.SetResolution(lastWindowSize.x, lastWindowSize.y, false);
                }

                // Recorded on every windowed frame, so the size before the next switch to full
                // screen is kept.
                lastWindowSize.x = Screen.width;
                lastWindowSize.y = Screen.height;
            }

            wasFullScreen = isFullScreen;
        }

        public void ToggleFullScreen()
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
    }
}
