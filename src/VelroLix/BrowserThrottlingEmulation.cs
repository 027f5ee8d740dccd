/*
 * Changes frame pacing whenever the browser-emulation flag changes: when it is on, vSync is off
 * and the frame rate is capped at _throttlingValue; when it is off, vSync uses _throttlingValue
 * and the cap is lifted.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class BrowserThrottlingEmulation : MonoBehaviour
    {
        [SerializeField] private int _throttlingValue = 1;
        [SerializeField] private BoolValue _browserEmulation;

        private void Start()
        {
            _browserEmulation.ObserveEveryValueChanged(be => be.Value)
                .Subscribe(value => 
                {
                    QualitySettings.vSyncCount = value ? 0 : _throttlingValue;
                    Application.targetFrameRate = value ? _throttlingValue : -1;
                });
        }
    }
}
