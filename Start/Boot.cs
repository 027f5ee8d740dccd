using System.Collections.Generic;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Modules.ApplicationPreloader;
using Prividex.Code.Modules.Authentication;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.MainModule;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator;
using Prividex.Code.Modules.TextureProvider;
using Start.Scenes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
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

        /// <summary>The scenes SystemController loads (its mandatoryScenesToLoad).</summary>
        public static readonly List<string> MandatoryScenes = new List<string>();

        public static void RegisterScenes()
        {
            Registry = SceneBuilder.Asset<Convergence>();
            LocationsRegistry = SceneBuilder.Asset<Convergence>();
            MandatoryScenes.Clear();
            Mandatory("Services", ServicesScene.Build);
            Mandatory("Game", BuildGame);
            SceneManager.RegisterScene("Preloader", BuildPreloader);
            SceneManager.RegisterScene("Main", BuildMain);
            SceneManager.RegisterScene("StandaloneTargetAdditions", LoginScene.Build);
            Mandatory("Helpers", HelpersScene.Build);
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
            // The update registry outlives the Preloader scene, which is unloaded once Main is up.
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", ("convergence", Registry), ("doAfterAwake", new UnityEvent()));
            SceneBuilder.Add<SystemController>("SystemController",
                ("convergence", Registry),
                ("mandatoryScenesToLoad", new List<string>(MandatoryScenes)),
                ("debugScenesToLoad", new List<string>()));
            SceneBuilder.Add<TextureProvider>("TextureProvider", ("convergenceScriptableObject", Registry), ("registerInConvergence", true));
            SceneBuilder.Add<PurchaseUIMediator>("PurchaseUIMediator", ("convergence", Registry));
        }

        /// <summary>The game's modules: sign-in, main data and game state.</summary>
        private static void BuildGame()
        {
            SceneBuilder.Add<MainDataProvider>("MainDataProvider", ("convergence", Registry));
            SceneBuilder.Add<GameController>("GameController", ("convergence", Registry));
            SceneBuilder.Add<MainCameraGetter>("MainCameraGetter", ("convergence", Registry),
                ("mainCamera", new GameObject("Main Camera").AddComponent<Camera>()));
            SceneBuilder.Add<NoBattleCheck>("BattleCheck", ("convergence", Registry));
            // Here, with GameController, which subscribes to it in its Start; the sign-in screen it runs is in "StandaloneTargetAdditions".
            SceneBuilder.Add<AuthenticationController>("Authentication",
                ("convergenceScriptableObject", Registry), ("registerInConvergence", true), ("production", true));
        }
    }
}
