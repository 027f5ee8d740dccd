/*
 * Presents an integer setting as an on/off toggle. The toggle is on exactly when the stored value
 * equals ValueForOn, and a click writes either ValueForOn or ValueForOff. On enable it subscribes
 * to changes of that setting and mirrors them without notify while playing the click sound. Clear
 * removes both subscriptions.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Converged;
using ZenbeRix.Common.SoundSystem.SoundController;

namespace Prividex.Code.Modules.UI.Settings
{
    class SettingToggleInt : ConvergedMonoBehaviour
    {
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private IntSettingsHelper setting;

        private ISettings settingsBackend;
        private ISoundController soundController;

        private void OnEnable()
        {
            settingsBackend = Convergence.Ask<ISettings>();
            soundController = Convergence.Ask<ISoundController>();

            // Any stored value other than ValueForOn shows as off. For example, with on 2 and off
            // 0, a stored 1 shows off, and the next click writes 2.
            toggle.SetIsOnWithoutNotify(settingsBackend.GetSetting(setting.SettingItself) == setting.ValueForOn);
            settingsBackend.AddSettingChangeHandler(setting.SettingItself, SettingChangeHandler);
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }
        private void OnToggleValueChanged(bool isChecked)
        {
            settingsBackend.SetSetting(setting.SettingItself, isChecked ? setting.ValueForOn : setting.ValueForOff);
        }
        private void SettingChangeHandler(int value)
        {
            soundController.PlaySound(SoundFile.ToggleButtonClick);
            toggle.SetIsOnWithoutNotify(value == setting.ValueForOn);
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
            settingsBackend?.RemoveSettingChangeHandler(setting.SettingItself, SettingChangeHandler);
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }

        /// <summary>
        /// Serializable so the inspector can edit the setting and its two mapped values together
        /// inside this component.
        /// </summary>
        [System.Serializable]
        private class IntSettingsHelper
        {
            [SerializeField]
            internal IntSettings SettingItself;
            
            [SerializeField]
            internal int ValueForOn;
            [SerializeField]
            internal int ValueForOff;
        }
    }
}
