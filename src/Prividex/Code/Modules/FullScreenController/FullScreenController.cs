/*
 * Keeps standalone desktop players at a chosen resolution when switching between fullscreen and
 * windowed mode. Awake registers the component with the convergence object, and OnDestroy
 * unregisters it. Start takes the last entry of Screen.resolutions as the fullscreen size and, on
 * macOS, Windows and Linux players only, registers MyUpdate with the update registry obtained from
 * the convergence object. MyUpdate compares Screen.fullScreen against the value it saw on its
 * previous call. On entering fullscreen it applies the chosen resolution, and on leaving it
 * restores the last recorded window size.
 */
using System.Linq;

using com.rensavik.Unity.MyUpdate.Abstractions;
using com.rensavik.Unity.Convergence.Abstractions;

using UnityEngine;

using Prividex.Code.Modules.FullScreenController.Abstractions;

namespace Prividex.Code.Modules.FullScreenController
{
    /// <summary>
    /// Hack to get fullscreen to work properly on standalone players.
    /// </summary>
    internal class FullScreenController : MonoBehaviour, IFullScreenController
    {
        #region Definitions
        [SerializeField]
        private AbstractConvergence convergence;
        #endregion Definitions

        #region Fields
        /// <summary>
        /// Stays at its default until Start finds at least one resolution.
        /// </summary>
        private Resolution correctResolution;
        private bool wasFullScreen;
        /// <summary>
        /// A zero size means no windowed size has been recorded, so MyUpdate has nothing to
        /// restore.
        /// </summary>
        private Vector2Int lastWindowSize;
        #endregion Fields

        #region Awake/OnDestroy
        private void Awake()
        {
            this.convergence
                .Register(this);
        }
        private void OnDestroy()
        {
            this.convergence?
                .Unregister(this);
        }
        #endregion Awake/OnDestroy

        #region Methods
        void Start()
        {
            // Returning here leaves MyUpdate unregistered, so fullscreen changes get no handling.
            if (Screen.resolutions == null || !Screen.resolutions.Any())
            {
                return;
            }

            wasFullScreen = Screen.fullScreen;
            lastWindowSize = new Vector2Int();
            
            // Choose any flavour of fullscreen resolution, and there's a bug.
            
            correctResolution = Screen.resolutions.Last();
            
            switch (Application.platform)
            {
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer:
                break;
            default:
                return;
            }

            this.convergence
                .Ask<IMyUpdateRegistry>()
                .RegisterUpdateFunction(this.MyUpdate);
        }

        void MyUpdate()
        {
            var isFullScreen = Screen.fullScreen;
            if (isFullScreen)
            {
                // Applied only on the call where fullscreen begins, not on every call while
                // fullscreen lasts.
                if (!wasFullScreen)
                {
                    Screen.SetResolution(correctResolution.width, correctResolution.height, FullScreenMode.FullScreenWindow);
                }
            }
            else
            {
                // If the app starts fullscreen, the first exit sees size (0,0) and skips the
                // restore.
                if (wasFullScreen && lastWindowSize.sqrMagnitude > 0)
                {
                    Screen.SetResolution(lastWindowSize.x, lastWindowSize.y, FullScreenMode.Windowed);
                }

                // The size is recorded after the restore check, so it holds the latest windowed
                // size.
                lastWindowSize.x = Screen.width;
                lastWindowSize.y = Screen.height;
            }

            // This must run last so that the next call can detect a change of mode.
            wasFullScreen = isFullScreen;
        }

        public void ToggleFullScreen()
        {
            // Only flips the flag; the resolution follows on MyUpdate's next call, if MyUpdate was
            // registered.
            Screen.fullScreen = !Screen.fullScreen;
        }
        #endregion Methods
    }
}
