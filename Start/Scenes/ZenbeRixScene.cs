using Melvera;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenbeRix.ChoiceCurrency.Scripts;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using ZenbeRix.Common.Universal;
using ZenbeRix.ItemCount.Scripts;
using ZenbeRix.NewbiePack.Scripts;
using ZenbeRix.StepperForm.Scripts;

namespace Start.Scenes
{
    /// <summary>
    /// The ZenbeRix modules: the static facades (in "Main", so they wake before the mandatory scenes' modules
    /// register through them) and, in their own mandatory scene, the services and generic windows.
    /// </summary>
    internal static class ZenbeRixScene
    {
        public static void Universal()
        {
            SceneBuilder.Add<Shortcuts>("Shortcuts", ("_convergence", Boot.Registry));
            SceneBuilder.Add<CoroutineUtils>("CoroutineUtils");
            // The scenes' event system (pointer raycasts for text links) and the device snapshot (130).
            SceneBuilder.Add<EventSystem>("EventSystem");
            SceneBuilder.Add<MelveraAttribution>("MelveraAttribution");
        }

        public static void Build()
        {
            // The HTML builder (135) with its paragraph, image and text blocks; it registers through Shortcuts.
            var block = Ui<MyHorizontalLayoutGroup>("HtmlBlock");
            var image = Ui<Image>("HtmlImage");
            image.gameObject.AddComponent<LayoutElement>();
            var text = Ui<TextMeshProUGUI>("HtmlText");
            SceneBuilder.Set(text.gameObject.AddComponent<HTMLTextObjectLinkFinder>(), "_textObject", text);
            SceneBuilder.Add<HTMLGameObjectBuilder>("HTMLGameObjectBuilder", ("htmlGameObjectBlock", block.gameObject),
                ("htmlGameObjectImage", image.gameObject), ("htmlGameObjectText", text.gameObject));

            // The generic windows, opened by kind through the UI manager.
            Window<ChoiceCurrencyWindowController>("ChoiceCurrencyWindow", Uis.SmithyRepairChoiceCurrencyWindow);
            Window<ItemCountWindowController>("ItemCountWindow", Uis.ItemCountWindow);
            Window<StepperFormController>("StepperForm", Uis.StepperForm);
            Window<NewbiePackWindowCompound>("NewbiePackWindow", Uis.BuyNewbiePackageWindow);
        }

        /// <summary>A prefab of a UI object (with a RectTransform) holding the component.</summary>
        private static T Ui<T>(string name) where T : Component
        {
            var prefab = ViewBuilder.Prefab<T>(name);
            prefab.gameObject.AddComponent<RectTransform>();
            return prefab;
        }

        /// <summary>A window prefab in the UI manager's list, opened on the regular layer.</summary>
        private static T Window<T>(string name, Uis ui) where T : Component
        {
            var window = ViewBuilder.Prefab<T>(name);
            var config = window.gameObject.AddComponent<ViewUiConfig>();
            SceneBuilder.Set(config, "ui", ui);
            SceneBuilder.Set(config, "layer", UiLayers.Regular);
            ServicesScene.UiPrefabs.Add(window.gameObject);
            return window;
        }
    }
}
