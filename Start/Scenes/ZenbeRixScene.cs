using System;
using System.Linq;
using Melvera;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenbeRix.ChoiceCurrency.Scripts;
using ZenbeRix.Common.Scripts;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using ZenbeRix.Common.Smiles.Scripts;
using ZenbeRix.Common.SoundSystem.SoundController;
using ZenbeRix.Common.Universal;
using ZenbeRix.DropAlert.Scripts;
using ZenbeRix.ItemCount.Scripts;
using ZenbeRix.MoneyItem.Scripts;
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
        /// <summary>The smile prefab (the chat's smiles window clones it too).</summary>
        public static SmileItemCompound Smile { get; private set; }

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
            var registry = Boot.Registry;
            (string, object) Converged = ("convergenceScriptableObject", registry), Registered = ("registerInConvergence", true);

            // ZenbeRix.Common (005): the unread mail count and news checks, the temporary shop flag, the smiles with
            // the smile prefab the chat clones, the sound effects and the music themes, the silent log sender.
            SceneBuilder.Add<MailUnreadCountChecker>("MailUnreadCountChecker", Converged, Registered);
            SceneBuilder.Add<NewsChecker>("NewsChecker", Converged, Registered);
            SceneBuilder.Add<TempShopAvailabilityChecker>("TempShopAvailabilityChecker", Converged, Registered);
            var smile = Smile = Ui<SmileItemCompound>("SmileItem");
            var sequence = smile.gameObject.AddComponent<Prividex.Code.Modules.PvrSequence.PvrImageSequence>();
            SceneBuilder.Set(sequence, "image", smile.Raw);
            SceneBuilder.Set(sequence, "containerTransform", smile.GetComponent<RectTransform>());
            var smiles = new GameObject("Smiles");
            smiles.SetActive(false);
            SceneBuilder.Set(smiles.AddComponent<SmilesDataProvider>(), "convergenceScriptableObject", registry);
            var manager = smiles.AddComponent<SmilesManager>();
            foreach (var (field, value) in new[] { Converged, Registered, ("smileOrigin", smile.gameObject) }) SceneBuilder.Set(manager, field, value);
            smiles.SetActive(true);
            SceneBuilder.Add<SoundController>("SoundController", ("_convergence", registry), ("_audioMixer", new AudioMixer { name = "Mixer" }),
                ("_soundSource", new GameObject("SoundSource").AddComponent<AudioSource>()),
                ("_soundsList", Enum.GetNames(typeof(SoundFile)).Select(name => new AudioClip { name = name }).ToList()));
            var music = new GameObject("Music");
            music.SetActive(false);
            SceneBuilder.Set(music.AddComponent<ThemePlayer>(), "_convergence", registry);
            SceneBuilder.Set(music.GetComponent<ThemePlayer>(), "_musicSource", music.AddComponent<AudioSource>());
            SceneBuilder.Set(music.AddComponent<MusicController>(), "_convergence", registry);
            SceneBuilder.Set(music.GetComponent<MusicController>(), "_locationsConvergence", Boot.LocationsRegistry);
            music.SetActive(true);
            ViewBuilder.Build<SilentLogSender>("SilentLogSender", null, Converged, ("count", 5));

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
            var count = Window<ItemCountWindowController>("ItemCountWindow", Uis.ItemCountWindow).GetComponentInChildren<ItemCountWindowBindings>(true);
            ItemsScene.WithItem(count, "_item");
            Window<StepperFormController>("StepperForm", Uis.StepperForm);
            Window<NewbiePackWindowCompound>("NewbiePackWindow", Uis.BuyNewbiePackageWindow);
            // The drop alert (035) takes its money rows from the pool, cloned from a money item with a blank icon per currency.
            var money = ViewBuilder.Prefab<MoneyItemCompound>("MoneyItem", Converged,
                ("sprites", Enumerable.Range(0, (int)MoneyType.CrystalLittle + 1)
                    .Select(i => Sprite.Create(new Texture2D(1, 1) { name = ((MoneyType)i).ToString() }, new Rect(0, 0, 1, 1), Vector2.zero)).ToList()));
            var dropAlert = Window<DropAlertWindowController>("DropAlertWindow", Uis.DropAlertWindow).GetComponentInChildren<DropAlertWindowBindings>(true);
            UnityEngine.Object.DestroyImmediate(dropAlert.MoneyItem.gameObject);
            SceneBuilder.Set(dropAlert, "moneyItem", money);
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
