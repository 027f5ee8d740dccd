using System.Collections.Generic;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Modules.ApplicationPreloader;
using Prividex.Code.Modules.Authentication;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.MainModule;
using Prividex.Code.Modules.Prototypes;
using Prividex.Code.Modules.Purchasing;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator;
using Prividex.Code.Modules.SeasonalEffects;
using Prividex.Code.Modules.TextureProvider;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Purchasing;
using Start.Scenes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using VelroLix.BugReports;
using MyUpdateRegistry = com.rensavik.Unity.MyUpdate.MyUpdateRegistry;

namespace Start
{
    /// <summary>
    /// The boot scenes, as the engine player would load them: "Preloader" first, then "Main", whose
    /// SystemController loads its mandatory scenes and "StandaloneTargetAdditions".
    /// </summary>
    internal static class Boot
    {
        /// <summary>The registry asset that every scene's modules reach.</summary>
        public static Convergence Registry { get; private set; }

        /// <summary>The locations modules' registry asset (InactivityController registers in both).</summary>
        public static Convergence LocationsRegistry { get; private set; }

        /// <summary>The game server's URL (the stand-in on 127.0.0.1): the gates the sign-in screen talks to.</summary>
        public static string ServerUrl { get; set; } = "http://127.0.0.1:8080/";

        /// <summary>The silent bug reports' channel: 120's BugReporterProxy publishes on it, 007's BugReport sends them.</summary>
        public static SilentBugReportReactiveStatelessValue SilentBugReports { get; private set; }

        /// <summary>The chat's value assets, as the chat scene created them.</summary>
        public static ChatScene.Values ChatValues { get; private set; }

        /// <summary>The scenes SystemController loads (its mandatoryScenesToLoad).</summary>
        public static readonly List<string> MandatoryScenes = new List<string>();

        public static void RegisterScenes()
        {
            Registry = SceneBuilder.Asset<Convergence>();
            LocationsRegistry = SceneBuilder.Asset<Convergence>();
            SilentBugReports = SceneBuilder.Asset<SilentBugReportReactiveStatelessValue>();
            ChatValues = new ChatScene.Values();
            MandatoryScenes.Clear();
            Mandatory("Services", ServicesScene.Build);
            Mandatory("Game", BuildGame);
            Mandatory("Locations", LocationsScene.Build);
            SceneManager.RegisterScene("Preloader", BuildPreloader);
            SceneManager.RegisterScene("Main", BuildMain);
            SceneManager.RegisterScene("StandaloneTargetAdditions", LoginScene.Build);
            SceneManager.RegisterScene("EffectsEditor", EffectsEditorScene.Build);
            SceneManager.RegisterScene("LocationsEditor", LocationsEditorScene.Build);
            Mandatory("Helpers", HelpersScene.Build);
            Mandatory("UiHelpers", UiHelpersScene.Build);
            Mandatory("ZenbeRix", ZenbeRixScene.Build);
            Mandatory("Clans", ClansScene.Build);
            Mandatory("Training", TrainingScene.Build);
            Mandatory("WorldMap", WorldMapScene.Build);
            Mandatory("Battle", BattleScene.Build);
            Mandatory("Shop", ShopScene.Build);
            Mandatory("Smithy", SmithyScene.Build);
            Mandatory("Colosseum", ColosseumScene.Build);
            Mandatory("Chat", ChatScene.Build);
            Mandatory("Items", ItemsScene.Build);
            Mandatory("Auction", AuctionScene.Build);
            Mandatory("Bank", BankScene.Build);
            Mandatory("Trade", TradeScene.Build);
            Mandatory("ZenbeRixWindows", ZenbeRixWindowsScene.Build);
            Mandatory("ZenbeRixBuildings", ZenbeRixBuildingsScene.Build);
            Mandatory("Economy", EconomyScene.Build);
            Mandatory("Promotions", PromotionsScene.Build);
            Mandatory("SkillTree", SkillTreeScene.Build);
            Mandatory("Rewards", RewardsScene.Build);
            Mandatory("GroupRaids", GroupRaidsScene.Build);
            Mandatory("Mail", MailScene.Build);
            Mandatory("CharacterInfo", CharacterInfoScene.Build);
        }

        /// <summary>Registers a scene that SystemController loads with the mandatory ones.</summary>
        private static void Mandatory(string name, System.Action build)
        {
            SceneManager.RegisterScene(name, build);
            MandatoryScenes.Add(name);
        }

        private static void BuildPreloader()
        {
            SceneBuilder.Asset<MainConvergence>(("convergence", Registry));
            SceneBuilder.Add<ApplicationPreloader>("ApplicationPreloader", ("convergence", Registry));
        }

        private static void BuildMain()
        {
            ZenbeRixScene.Universal();
            // The update registry outlives the Preloader scene, which is unloaded once Main is up.
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", ("convergence", Registry), ("doAfterAwake", new UnityEvent()));
            SceneBuilder.Add<SystemController>("SystemController",
                ("convergence", Registry),
                ("mandatoryScenesToLoad", new List<string>(MandatoryScenes)),
                ("debugScenesToLoad", new List<string>()));
            SceneBuilder.Add<TextureProvider>("TextureProvider", ("convergenceScriptableObject", Registry), ("registerInConvergence", true));
            SceneBuilder.Add<PurchaseUIMediator>("PurchaseUIMediator", ("convergence", Registry));
            SceneBuilder.Add<Prividex.Code.Modules.VersionControl.VersionControl>("VersionControl", ("convergence", Registry));
        }

        /// <summary>The game's modules: sign-in, main data and game state, prototypes, seasonal effects, purchasing.</summary>
        private static void BuildGame()
        {
            SceneBuilder.Add<MainDataProvider>("MainDataProvider", ("convergence", Registry));
            SceneBuilder.Add<GameController>("GameController", ("convergence", Registry));
            SceneBuilder.Add<CurrentPlayerModelProvider>("CurrentPlayerModelProvider", ("convergence", Registry));
            SceneBuilder.Add<MainCameraGetter>("MainCameraGetter", ("convergence", Registry),
                ("mainCamera", new GameObject("Main Camera").AddComponent<Camera>()));
            // Here, with GameController, which subscribes to it in its Start; the sign-in screen it runs is in "StandaloneTargetAdditions".
            SceneBuilder.Add<AuthenticationController>("Authentication",
                ("convergenceScriptableObject", Registry), ("registerInConvergence", true), ("production", true));
            // Loads the locobots' prototypes from the main host once signed in; all-ready waits for it.
            SceneBuilder.Add<PrototypesDataProvider>("Prototypes", ("convergence", Registry));

            // Snow while the setting is on and the game model's season is winter, in the first half of each hour.
            var flakes = new GameObject("Flakes");
            var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
            particles.transform.SetParent(flakes.transform, false);
            var snow = SceneBuilder.Add<Snow>("Snow", ("visualRoot", flakes), ("particleSystem", particles),
                ("referenceScreenSize", new Vector2Int(1280, 720)), ("season", "winter"));
            flakes.transform.SetParent(snow.transform, false);
            SceneBuilder.Add<SeasonalEffectsController>("SeasonalEffects", ("reactionDelaySeconds", 1f), ("periodicityMinutes", 30f));

            // The store (no product ids are named anywhere: the payment screens list none) and its progress popup.
            var ok = new GameObject("okButtonRoot");
            var popup = ViewBuilder.Prefab<PurchasingIndicationsInstance>("PurchasingIndications",
                ("convergenceScriptableObject", Registry), ("okButtonRoot", ok));
            ok.transform.SetParent(popup.transform, false);
            ViewBuilder.CloseButton(ok.transform);
            var config = popup.gameObject.AddComponent<ViewUiConfig>();
            SceneBuilder.Set(config, "ui", Uis.MobilePurchasingIndications);
            SceneBuilder.Set(config, "layer", UiLayers.Overlay);
            SceneBuilder.Set(popup, "uiMark", config);
            SceneBuilder.Add<PurchasingIndicationsController>("PurchasingIndications",
                ("convergenceScriptableObject", Registry), ("registerInConvergence", true), ("uiPrefab", popup));
            SceneBuilder.Add<PurchaseController>("PurchaseController",
                ("convergenceScriptableObject", Registry), ("registerInConvergence", true), ("productIds", new List<string>()));

            HudScene.Build();
        }
    }
}
