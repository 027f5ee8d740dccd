/*
 * Binds a UI slider both ways to one float setting. On enable it shows the stored value,
 * subscribes to changes of that setting, and writes slider moves back to the settings service.
 * Changes reported by the service set the slider without notify, so they do not echo back as
 * writes. Clear drops both subscriptions on disable and on destroy.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Settings
{
    class SettingNormalizedSlider : ConvergedMonoBehaviour
    {
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private FloatSettings setting;

        private ISettings settingsBackend;

        private void OnEnable()
        {
            settingsBackend = Convergence.Ask<ISettings>();
            slider.SetValueWithoutNotify(settingsBackend.GetSetting(setting));

            settingsBackend.AddSettingChangeHandler(setting, SettingChangeHandler);

            // Each enable adds one listener and Clear removes it, so one drag writes the value once.
            slider.onValueChanged.AddListener(OnSliderValueChanged);
        }

        private void OnSliderValueChanged(float value)
        {
            settingsBackend.SetSetting(setting, value);
        }

        private void SettingChangeHandler(float value)
        {
            slider.SetValueWithoutNotify(value);
        }

        private void OnDisable()
        {
            Clear();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Clear();
        }

        private void Clear()
        {
            // The null check covers destruction of an object that was never enabled, when no
            // backend was ever fetched.
            settingsBackend?.RemoveSettingChangeHandler(setting, SettingChangeHandler);
            slider.onValueChanged.RemoveListener(OnSliderValueChanged);
        }
    }
}
