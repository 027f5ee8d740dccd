/*
 * Keeps a UI toggle in step with one boolean setting. On enable it shows the stored value, listens
 * for changes to that setting, and pushes user clicks to the settings service. Each reported
 * change plays the toggle click sound and sets the toggle without notify, so the update does not
 * loop back as another write. Clear removes both subscriptions on disable and destroy.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Converged;
using ZenbeRix.Common.SoundSystem.SoundController;

namespace Prividex.Code.Modules.UI.Settings
{
    class SettingToggle : ConvergedMonoBehaviour
    {
        [SerializeField]
        private Toggle toggle;
        [SerializeField]
        private BoolSettings setting;

        private ISettings settingsBackend;
        private ISoundController soundController;

        private void OnEnable()
        {
            settingsBackend = Convergence.Ask<ISettings>();
            soundController = Convergence.Ask<ISoundController>();

            toggle.SetIsOnWithoutNotify(settingsBackend.GetSetting(setting));
            settingsBackend.AddSettingChangeHandler(setting, SettingChangeHandler);
            // Each enable adds one listener and Clear removes it, so each click writes once.
            toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }
        private void OnToggleValueChanged(bool value)
        {
            settingsBackend.SetSetting(setting, value);
        }
        /// <summary>
        /// The sound plays here rather than in the click handler, so it sounds for each change the
        /// service reports to this handler, whatever made it.
        /// </summary>
        private void SettingChangeHandler(bool value)
        {
            soundController.PlaySound(SoundFile.ToggleButtonClick);
            toggle.SetIsOnWithoutNotify(value);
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
            settingsBackend?.RemoveSettingChangeHandler(setting, SettingChangeHandler);
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
        }
    }
}
