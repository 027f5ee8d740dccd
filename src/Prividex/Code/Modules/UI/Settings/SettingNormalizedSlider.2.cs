/*
 * Keeps a UI slider and a float setting in step both ways while the component is enabled. OnEnable
 * fetches the settings service, seeds the slider, then subscribes in each direction. Clear removes
 * both subscriptions on disable and again on destroy.
 */
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Settings
{
    partial class SettingNormalizedSlider : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
    {
        void OnEnable()
        {
            settingsBackend = Convergence.Ask<ISettings>();
            // The silent set keeps seeding from calling SliderValueChanged and writing the same
            // value back.
            slider.SetValueWithoutNotify(settingsBackend.GetSetting(setting));
            settingsBackend.AddSettingChangeHandler(setting, SettingChangeHandler);
            slider.onValueChanged.AddListener(SliderValueChanged);
        }

        void SliderValueChanged(float value)
        {
            settingsBackend.SetSetting(setting, value);
        }

        void SettingChangeHandler(float value)
        {
            // A silent update here stops a backend change from looping back into SetSetting.
            slider.SetValueWithoutNotify(value);
        }

        void OnDisable()
        {
            Clear();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Clear();
        }

        void Clear()
        {
            // The backend is null if OnEnable never ran before destroy.
            settingsBackend?.RemoveSettingChangeHandler(setting, SettingChangeHandler);
            if (slider != null)
                slider.onValueChanged.RemoveListener(SliderValueChanged);
        }
    }
}
