using System;
using System.IO;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts with an empty engine and its own PlayerPrefs file.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid() + ".txt");
        }

        public virtual void Dispose() => EngineLoop.Reset();

        protected static void Frames(int count, float deltaTime = 0.02f)
        {
            for (var i = 0; i < count; i++) EngineLoop.Frame(deltaTime);
        }

        /// <summary>A console command (click, type, key...) and the frames that apply it (a click's press and release).</summary>
        protected static void Command(string line)
        {
            EngineLoop.Command(line);
            do Frames(1); while (EngineLoop.Pending);
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given number of seconds. A condition that throws
        /// has met a screen caught mid-update (a list refilled over several frames, as under load): not yet.
        /// </summary>
        protected static void RunUntil(Func<bool> condition, double seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            Exception error = null;
            bool Holds() { try { return condition(); } catch (Exception e) { error = e; return false; } }
            while (!Holds())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("condition not met; the screen:\n" + EngineLoop.Dump(), error);
                EngineLoop.Frame(0.02f);
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
