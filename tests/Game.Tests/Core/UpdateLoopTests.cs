/*
 * Checks the per-frame callback registry. Update functions run before late functions on every
 * frame, whatever order they were registered in, and changes made from inside a callback take
 * effect by fixed rules. The registry is created as a MyUpdateRegistry behaviour and then fetched
 * from the convergence through IMyUpdateRegistry.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Start;
using UnityEngine.Events;
using Xunit;
using MyUpdateRegistry = com.rensavik.Unity.MyUpdate.MyUpdateRegistry;

namespace Game.Tests.Core
{
    public class UpdateLoopTests : EngineTest
    {
        private IMyUpdateRegistry NewUpdateRegistry()
        {
            var registry = SceneBuilder.Asset<com.rensavik.Unity.Convergence.Convergence>();
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", ("convergence", registry), ("doAfterAwake", new UnityEvent()));
            // The behaviour has registered itself in the given convergence, which is how this
            // lookup finds it.
            return registry.Ask<IMyUpdateRegistry>();
        }

        [Fact]
        public void CallsUpdateFunctionsEveryFrameAndLateFunctionsAfterThem()
        {
            var updates = NewUpdateRegistry();
            var calls = new List<string>();
            // Registered first, yet it runs after the update function on each frame.
            updates.RegisterLateUpdateFunction(() => calls.Add("late"));
            updates.RegisterUpdateFunction(() => calls.Add("update"));
            Frames(2);
            Assert.Equal(new[] { "update", "late", "update", "late" }, calls);
        }

        [Fact]
        public void ChangesInsideAFrameFollowTheRegistryRules()
        {
            var updates = NewUpdateRegistry();
            var calls = new List<string>();
            Action second = () => calls.Add("second");
            Action added = () => calls.Add("added");
            Action first = null;
            first = () =>
            {
                calls.Add("first");
                // Within the frame, second is removed before it can run, added waits until the
                // next frame, and first removes itself after running.
                updates.UnregisterUpdateFunction(second);
                updates.RegisterUpdateFunction(added);
                updates.UnregisterUpdateFunction(first);
            };
            updates.RegisterUpdateFunction(first);
            updates.RegisterUpdateFunction(second);
            Frames(1);
            Assert.Equal(new[] { "first" }, calls);
            Frames(1);
            // On the second frame only added runs, since first and second are gone.
            Assert.Equal(new[] { "first", "added" }, calls);
        }
    }
}
