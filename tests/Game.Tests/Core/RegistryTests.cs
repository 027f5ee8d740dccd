/*
 * Tests the Convergence registry through three ways in: a ConvergedMonoBehaviour registering
 * itself, direct Register calls, and the static MainConvergence. It also checks how destroyed,
 * unregistered and null entries are handled. ProbeBehaviour looks itself up through its own
 * Convergence property, which shows what a converged behaviour sees.
 */
using System;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public interface IProbeService { }

    public class ProbeBehaviour : ConvergedMonoBehaviour, IProbeService
    {
        /// <summary>
        /// Asks through the behaviour's own registry reference; when the behaviour is registered,
        /// it finds itself.
        /// </summary>
        public IProbeService Found() => Convergence.Ask<IProbeService>();
    }

    public class RegistryTests : EngineTest
    {
        private static Convergence NewRegistry()
        {
            // Binding the MainConvergence asset to the new registry makes MainConvergence's static
            // calls land in it.
            var registry = SceneBuilder.Asset<Convergence>();
            SceneBuilder.Asset<MainConvergence>(("convergence", registry));
            return registry;
        }

        [Fact]
        public void RegisteredThroughAnyDoorIsFoundThroughEveryOther()
        {
            var registry = NewRegistry();
            var converged = SceneBuilder.Add<ProbeBehaviour>("Probe", ("convergenceScriptableObject", registry), ("registerInConvergence", true));
            var plain = new object();
            registry.Register(plain);
            var viaStatic = "static";
            MainConvergence.Register(viaStatic);

            Assert.Same(converged, registry.Ask<IProbeService>());
            Assert.Same(converged, MainConvergence.Ask<ProbeBehaviour>());
            Assert.Same(converged, converged.Found());
            // The registry answers for its own type and is the first entry AskAll lists.
            Assert.Same(registry, registry.Ask<Convergence>());
            Assert.Equal("static", registry.Ask<string>());
            // Every entry in registration order: the registry itself, then the behaviour, the
            // plain object and the string.
            Assert.Equal(new object[] { registry, converged, plain, viaStatic }, registry.AskAll<object>());

            registry.Unregister(plain);
            MainConvergence.Unregister(viaStatic);
            Assert.Null(registry.Ask<string>());
            // After both removals, only the registry and the behaviour remain.
            Assert.Equal(2, registry.AskAll<object>().Count);
        }

        [Fact]
        public void DestroyedBehaviourIsDroppedAtTheEndOfTheFrame()
        {
            var registry = NewRegistry();
            var converged = SceneBuilder.Add<ProbeBehaviour>("Probe", ("convergenceScriptableObject", registry), ("registerInConvergence", true));
            UnityEngine.Object.Destroy(converged.gameObject);
            // Destroy is deferred, so the behaviour is still found within the same frame.
            Assert.NotNull(registry.Ask<IProbeService>());
            Frames(1);
            Assert.Null(registry.Ask<IProbeService>());
            // Unity's == compares a destroyed object equal to null even though the reference
            // remains.
            Assert.True(converged == null);
        }

        [Fact]
        public void UnregisteredBehaviourIsNotListedAndNullEntriesAreSkipped()
        {
            var registry = NewRegistry();
            // Without registerInConvergence, the behaviour is added but never registered.
            var converged = SceneBuilder.Add<ProbeBehaviour>("Probe", ("convergenceScriptableObject", registry));
            registry.Register(null);
            Assert.Null(registry.Ask<IProbeService>());
            // The null entry is skipped, so only the registry itself is listed.
            Assert.Single(registry.AskAll<object>());
            // Passes whether Found returns null or not; it only shows that asking through an
            // unregistered behaviour does not throw.
            Assert.NotNull(converged.Found() ?? (object)"asked");
        }

        [Fact]
        public void ConvergedBehaviourWithoutRegistryLogsItsError()
        {
            string logged = null;
            // Keeps only messages logged as exceptions.
            Application.LogCallback onLog = (message, _, type) => { if (type == LogType.Exception) logged = message; };
            Application.logMessageReceived += onLog;
            // A behaviour with no registry logs an exception instead of throwing out of Add; the
            // handler is removed in finally either way.
            try { SceneBuilder.Add<ProbeBehaviour>("Probe"); }
            finally { Application.logMessageReceived -= onLog; }
            Assert.Contains("Convergence Scriptable Object is null", logged);
        }
    }
}
