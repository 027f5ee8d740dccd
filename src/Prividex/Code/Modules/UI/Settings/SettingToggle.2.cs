/*
 * Mirrors a bool setting onto a UI toggle. It follows the same enable-time wiring as the slider,
 * and also fetches a sound controller for click feedback. User toggles write to the settings
 * backend, and backend change notifications update the toggle silently.
 */
using ZenbeRix.Common.SoundSystem.SoundController;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Settings
{
    partial class SettingToggle : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
    {
        void OnEnable()
        {
            settingsBackend = Convergence.Ask<ISettings>();
            soundController = Convergence.Ask<ISoundController>();
            // SetIsOnWithoutNotify avoids firing ToggleValueChanged during seeding.
            toggle.SetIsOnWithoutNotify(settingsBackend.GetSetting(setting));
            settingsBackend.AddSettingChangeHandler(setting, SettingChangeHandler);
            toggle.onValueChanged.AddListener(ToggleValueChanged);
        }

        void ToggleValueChanged(bool value)
        {
            settingsBackend.SetSetting(setting, value);
        }

        void SettingChangeHandler(bool value)
        {
            // The click sound plays from the backend notification path, not directly from the
            // toggle's own event.
            soundController.PlaySound(SoundFile.Click);
            toggle.SetIsOnWithoutNotify(value);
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
            // Clear may run twice, from OnDisable and OnDestroy, and before OnEnable ever ran, so
            // both removals are null-guarded.
            settingsBackend?.RemoveSettingChangeHandler(setting, SettingChangeHandler);
            if (toggle != null)
                toggle.onValueChanged.RemoveListener(ToggleValueChanged);
        }
    }
}
