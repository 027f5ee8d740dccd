using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Settings;
using Prividex.Code.Modules.UI.SimpleHint;
using Prividex.Code.Modules.UI.TouchHinting;
using Prividex.Code.Modules.UI.UiContext;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// The UI helpers' scene: the simple hint with its view, the item-info back stack's launcher, the touch
    /// hints' master (it removes itself unless in touch mode), and the settings window (Uis.Settings) among the
    /// UI manager's prefabs.
    /// </summary>
    internal static class UiHelpersScene
    {
        public static void Build()
        {
            var registry = Boot.Registry;

            // The hint: its root (hidden until shown), with the canvas group it fades and its text.
            var hint = new GameObject("hint", typeof(RectTransform));
            var text = new GameObject("textField").AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(hint.transform, false);
            var root = hint.GetComponent<RectTransform>();
            var bindings = SceneBuilder.Add<SimpleHintBindings>("SimpleHint", ("canvasGroup", hint.AddComponent<CanvasGroup>()),
                ("hintGameObject", hint), ("hintRectTransformRoot", root), ("rectTransformForOverflowCalculation", root), ("textField", text));
            hint.transform.SetParent(bindings.transform, false);
            bindings.gameObject.AddComponent<SimpleHintView>();
            bindings.gameObject.AddComponent<SimpleHintController>();

            // The back stack of the item-info windows: an item reopens through IItemInfoUI, an ammunition group goes to the
            // listeners of onLaunchAmmunitionGroupInfo (006's launcher, once the start creates it).
            SceneBuilder.Add<UiContextLauncher>("UiContextLauncher",
                ("onLaunchAmmunitionGroupInfo", new UnityEvent<AmmunitionGroupInfoContext, List<IAbstractUiContext>>()));

            SceneBuilder.Add<TouchHintInvokerMaster>("TouchHintInvokerMaster", ("convergenceScriptableObject", registry));

            ServicesScene.UiPrefabs.Add(SettingsWindow().gameObject);
        }

        /// <summary>The settings window: the sound toggles and volumes, and the button that resets them all.</summary>
        private static ViewUiConfig SettingsWindow()
        {
            var converged = ("convergenceScriptableObject", (object)Boot.Registry);
            var window = ViewBuilder.Prefab<ViewUiConfig>("Settings", ("ui", Uis.Settings), ("layer", UiLayers.Regular));
            foreach (var setting in new[] { BoolSettings.Music, BoolSettings.Sounds })
                ViewBuilder.Build<SettingToggle>(setting.ToString(), window.transform, converged, ("setting", setting));
            foreach (var setting in new[] { FloatSettings.MusicVolume, FloatSettings.SoundsVolume })
                ViewBuilder.Build<SettingNormalizedSlider>(setting.ToString(), window.transform, converged, ("setting", setting));
            var reset = ViewBuilder.Build<ResetAllSettings>("ResetAll", window.transform, converged);
            reset.gameObject.AddComponent<Button>().onClick.AddListener(reset.ResetAll);
            var close = new GameObject("close");
            close.transform.SetParent(window.transform, false);
            ViewBuilder.CloseButton(close.transform);
            return window;
        }
    }
}
