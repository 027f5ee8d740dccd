using System.Collections.Generic;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Modules.ApplicationPreloader;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.MainModule;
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

        /// <summary>The scenes SystemController loads (its mandatoryScenesToLoad).</summary>
        public static readonly List<string> MandatoryScenes = new List<string>();

        public static void RegisterScenes()
        {
            Registry = SceneBuilder.Asset<Convergence>();
            LocationsRegistry = SceneBuilder.Asset<Convergence>();
            MandatoryScenes.Clear();
            Mandatory("Services", ServicesScene.Build);
            SceneManager.RegisterScene("Preloader", BuildPreloader);
            SceneManager.RegisterScene("Main", BuildMain);
            SceneManager.RegisterScene("StandaloneTargetAdditions", () => { });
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
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", ("convergence", Registry), ("doAfterAwake", new UnityEvent()));
            SceneBuilder.Add<ApplicationPreloader>("ApplicationPreloader", ("convergence", Registry));
        }

        private static void BuildMain()
        {
            SceneBuilder.Add<SystemController>("SystemController",
                ("convergence", Registry),
                ("mandatoryScenesToLoad", new List<string>(MandatoryScenes)),
                ("debugScenesToLoad", new List<string>()));
        }
    }
}
