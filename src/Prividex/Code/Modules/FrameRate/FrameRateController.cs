using System;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Modules.FrameRate.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.FrameRate
{
    public class FrameRateController : MonoBehaviour, IFrameRateController
    {
        [SerializeField]
        private AbstractConvergence convergence;

        public bool IsFrameRateOverridden { get; private set; }

        public bool IsVSyncOverridden { get; private set; }

        private bool isStarted;
        private int lastScreenWidth;
        private int lastScreenHeight;
        private int lastTargetFrameRate;
        private int lastVSyncCount;
        private bool isDebug;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            // Convergence may already be destroyed while the scene is torn down, which is why the
            // null-conditional call is used here.
            convergence?.Unregister(this);
        }

        private void OnEnable()
        {
            // The first enable runs before Start, so registration waits until Start has set
            // isStarted; this avoids registering twice.
            if (isStarted)
            {
                Register();
            }
        }

        private void Start()
        {
            isDebug = Application.platform == RuntimePlatform.WindowsEditor;
            isStarted = true;
            Register();
        }

        private void Register()
        {
            convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);

            // Re-registering after a disable keeps any active override and restores the defaults
            // only for settings that are not overridden.
            if (!IsFrameRateOverridden)
            {
                ResetFrameRate();
            }

            if (!IsVSyncOverridden)
            {
                ResetVSync();
            }
        }

        private void OnDisable()
        {
            convergence.Ask<IMyUpdateRegistry>().UnregisterUpdateFunction(MyUpdate);
        }

        public void OverrideTargetFrameRate(int newTargetFrameRate)
        {
            // The flag is set before the value so the next update does not treat the new value as
            // an outside change and reset it.
            IsFrameRateOverridden = true;
            Application.targetFrameRate = newTargetFrameRate;
        }

        public void CancelTargetFrameRateOverride()
        {
            IsFrameRateOverridden = false;
            ResetFrameRate();
        }

        public void OverrideVSyncCount(int newVSyncCount)
        {
            IsVSyncOverridden = true;
            QualitySettings.vSyncCount = newVSyncCount;
        }

        public void CancelVSyncCountOverride()
        {
            IsVSyncOverridden = false;
            ResetVSync();
        }

        private void MyUpdate()
        {
            // Debug - override frame rate to 1, if isDebug is true and user presses control + q - this allows
            // us to easily test runaway CPU usage when paused
            if (isDebug && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Q))
            {
                // The key combination toggles, so a second press cancels the override, even when
                // another caller set it rather than the debug key.
                if (IsFrameRateOverridden)
                {
                    CancelTargetFrameRateOverride();
                }
                else
                {
                    OverrideTargetFrameRate(1);
                }
            }

            // When window is resized or target frame rate is changed, Unity resets it to default values -
            // we should reapply our custom frame rate if we're not overriding it
            if (!IsFrameRateOverridden &&
                (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height ||
                 Application.targetFrameRate != lastTargetFrameRate))
            {
                ResetFrameRate();
            }

            // When VSync count is changed, Unity resets it to zero - we should reapply our custom VSync count
            // if we're not overriding it
            if (!IsVSyncOverridden && QualitySettings.vSyncCount != lastVSyncCount)
            {
                ResetVSync();
            }
        }

        private void ResetVSync()
        {
            // Always disable VSync as it causes massive CPU time spent in "Present" method on MacOS AMD GPUs.
            lastVSyncCount = 0;
            QualitySettings.vSyncCount = lastVSyncCount;
        }

        private void ResetFrameRate()
        {
            // Do not allow value smaller than 60 - there are possible issues around the Game view on MacOS
            lastTargetFrameRate = (int)Math.Max(Screen.currentResolution.refreshRateRatio.value, 60d);
            Application.targetFrameRate = lastTargetFrameRate;
            // Recording the size here means the resize check in MyUpdate fires again only after
            // the next real change in window size.
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
        }
    }
}
