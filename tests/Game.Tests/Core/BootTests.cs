/*
 * Checks the boot sequence: the preloader loads the mandatory scenes and then unloads itself, and
 * every module that must ready up at start is asked to. All-ready handlers run only after every
 * module reports ready, including the real ones. ProbeModule is a module the test controls, and it
 * logs each call the boot makes into a shared static list.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Core
{
    /// <summary>A module of a mandatory scene that becomes ready only when the test says so.</summary>
    public class ProbeModule : MonoBehaviour, IMustReadyOnApplicationStart, IAllReadyHandler
    {
        /// <summary>
        /// Static, so it outlives a single test; the test clears it first.
        /// </summary>
        public static readonly List<string> Log = new List<string>();
        public com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;
        public event Action OnReady;
        public bool IsReady { get; private set; }
        /// <summary>
        /// The convergence field must already be set when this runs, since the module registers
        /// itself here.
        /// </summary>
        private void Awake() => convergence.Register(this);
        public void ReadyUp() => Log.Add("readied " + name);
        /// <summary>
        /// IsReady is set before OnReady fires, so listeners see true; a second call raises OnReady
        /// again.
        /// </summary>
        public void BecomeReady() { IsReady = true; OnReady?.Invoke(); }
        public void HandleAllReady() => Log.Add("all ready " + name);
    }

    public class BootTests : Game.Tests.Login.LoginTest
    {
        [Fact]
        public void BootLoadsTheScenesAndReadiesEveryModuleBeforeAllReady()
        {
            ProbeModule.Log.Clear();
            Boot.ServerUrl = Server.Url;
            Boot.RegisterScenes();
            SceneManager.RegisterScene("Probes", () =>
            {
                SceneBuilder.Add<ProbeModule>("first", ("convergence", Boot.Registry));
                SceneBuilder.Add<ProbeModule>("second", ("convergence", Boot.Registry));
            });
            Boot.MandatoryScenes.Add("Probes");
            SceneManager.LoadScene("Preloader");
            Frames(6);
            Assert.False(SceneManager.GetSceneByName("Preloader").IsValid());
            Assert.True(SceneManager.GetSceneByName("StandaloneTargetAdditions").isLoaded);
            Assert.Equal(new[] { "readied first", "readied second" }, ProbeModule.Log);

            var modules = Boot.Registry.AskAll<ProbeModule>();
            // Readying the probes out of order, and one of them twice, adds no log line while the
            // real modules are still not ready.
            modules[1].BecomeReady();
            modules[0].BecomeReady();
            modules[0].BecomeReady();
            Assert.Equal(2, ProbeModule.Log.Count);
            // The real modules too: the authentication module is ready once signed in, the main data after it.
            SignIn("hero", "hero123");
            // Once signed in, both all-ready lines arrive, bringing the log to four entries.
            RunUntil(() => ProbeModule.Log.Count == 4);
            Assert.Equal(new[] { "readied first", "readied second", "all ready first", "all ready second" }, ProbeModule.Log);
        }
    }
}
