// Stand-in engine internals: the frame loop (scene loads, Start, Update, coroutines, LateUpdate, destruction)
// and the console commands that stand in for the screen and the player's input devices.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine.Engine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        internal static readonly List<Action> frameStartActions = new List<Action>();
        private static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        private static readonly MainThreadContext context = new MainThreadContext();
        private static DateTime lastFrame = DateTime.UtcNow;

        /// <summary>Console commands (dump, click, hover, drag, type, key, quit) handled by the UI stand-ins.</summary>
        public static readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>
        {
            ["quit"] = _ => Application.Quit(),
            ["dump"] = _ => Console.WriteLine(Dump()),
            ["click"] = EventSystems.Pointer.Click,
            ["hover"] = EventSystems.Pointer.Hover,
            ["drag"] = EventSystems.Pointer.Drag,
            ["type"] = UI.TypeCommand.Run,
            ["key"] = key => Input.PressKey(key),
        };

        internal static void ScheduleDestroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        /// <summary>Queues a console command; it is applied at the start of the next frame.</summary>
        public static void Command(string line) => commands.Enqueue(line);

        /// <summary>True while a command waits for its frame or a click or drag is under way (for tests, which run frames until then).</summary>
        public static bool Pending => !commands.IsEmpty || EventSystems.Pointer.Busy;

        /// <summary>Runs one frame. <paramref name="deltaTime"/> sets the frame's length; by default it is the real time since the last frame.</summary>
        public static void Frame(float? deltaTime = null)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            var now = DateTime.UtcNow;
            var dt = deltaTime ?? (float)Math.Min((now - lastFrame).TotalSeconds, 0.1);
            lastFrame = now;
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            // A click or drag under way takes its next step first; the commands after it wait for its end.
            EventSystems.Pointer.Step();
            while (!EventSystems.Pointer.Busy && commands.TryDequeue(out var line)) Run(line);
            foreach (var action in frameStartActions.ToList()) action();
            SceneData.ProcessPending();
            context.RunPending();

            RunStarts();
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Lifecycle.Call(b, "Update");
            StepCoroutines(false);
            context.RunPending();
            RunStarts();
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) Lifecycle.Call(b, "LateUpdate");
            StepCoroutines(true);

            foreach (var item in pendingDestroys.Where(d => d.time <= Time.time).ToList())
            {
                pendingDestroys.Remove(item);
                if (item.target) item.target.DestroyNow();
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        /// <summary>
        /// The stand-in's own member for tests: unloads every scene and object so that the next boot starts afresh.
        /// Objects hidden from the hierarchy stay: the program's static classes hold them, as statics survive too; their
        /// coroutines stop, so that no callback of one start runs in the next.
        /// </summary>
        public static void Reset()
        {
            var roots = GameObject.All.Where(g => g.transform.parent == null && (g.hideFlags & HideFlags.HideInHierarchy) == 0).ToList();
            // As the engine quits: every object is disabled before any is destroyed.
            foreach (var go in roots) go.SetActive(false);
            foreach (var go in roots) go.DestroyNow();
            foreach (var so in ScriptableObject.All.ToList()) so.DestroyNow();
            SceneData.Reset();
            pendingDestroys.Clear();
            coroutines.ForEach(c => c.Stop());
            coroutines.Clear();
            behaviours.RemoveAll(b => !b);
            frameStartActions.Clear();
            Networking.UnityWebRequest.DropRunning();
            while (commands.TryDequeue(out _)) { }
            Application.quitRequested = false;
            Application.Reset();
            Input.Reset();
            EventSystems.Pointer.Reset();
        }

        /// <summary>Runs frames at about 60 a second until Application.Quit() is called, reading commands from standard input.</summary>
        public static void Run()
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) Command(line);
            }) { IsBackground = true };
            reader.Start();
            while (!Application.quitRequested)
            {
                Frame();
                Thread.Sleep(16);
            }
        }

        private static void RunStarts()
        {
            foreach (var b in behaviours.ToList())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                Lifecycle.Call(b, "Start");
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || !c.owner || !c.Ready(endOfFrame)) continue;
                c.Step();
            }
        }

        private static void Run(string line)
        {
            var name = line.Trim().Split(' ')[0];
            var argument = line.Trim().Length > name.Length ? line.Trim().Substring(name.Length + 1) : "";
            if (Commands.TryGetValue(name, out var command))
            {
                try { command(argument); }
                catch (Exception e) { Debug.LogException(e); }
            }
            else if (name.Length > 0) Console.WriteLine($"unknown command: {name}");
        }

        /// <summary>The path of an object from its root, as the console commands name it.</summary>
        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        /// <summary>The object at a path printed by dump; inactive ones too. Where siblings share a name (a list's rows),
        /// the first object at the path that is active; `name#N` names the N-th active one of them, as dump lists them.</summary>
        public static GameObject FindPath(string path)
        {
            IEnumerable<Transform> At(IEnumerable<Transform> level, string rest)
            {
                var slash = rest.IndexOf('/');
                var name = slash < 0 ? rest : rest.Substring(0, slash);
                var hash = name.LastIndexOf('#');
                var named = level.Where(t => t.name == name).ToList();
                if (named.Count == 0 && hash > 0 && int.TryParse(name.Substring(hash + 1), out var n))
                    named = level.Where(t => t.name == name.Substring(0, hash) && t.gameObject.activeInHierarchy).Skip(n - 1).Take(1).ToList();
                foreach (var t in named)
                    foreach (var hit in slash < 0 ? new[] { t } : At(t.children.ToList(), rest.Substring(slash + 1))) yield return hit;
            }
            var roots = GameObject.All.Where(g => g && g.transform.parent == null).Select(g => g.transform).ToList();
            var hits = roots.Any(r => r.name == path) ? roots.Where(r => r.name == path).ToList() : At(roots, path).ToList();
            return (hits.FirstOrDefault(t => t.gameObject.activeInHierarchy) ?? hits.FirstOrDefault())?.gameObject;
        }

        /// <summary>The active hierarchy as paths, each with what its components show.</summary>
        public static string Dump()
        {
            var lines = new List<string>();
            void Walk(Transform t)
            {
                if (!t.gameObject.activeInHierarchy || (t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0) return;
                var shown = t.gameObject.components.OfType<IShowable>().Select(s => s.Shows()).Where(s => !string.IsNullOrEmpty(s));
                var text = string.Join(" ", shown);
                lines.Add(text.Length > 0 ? $"{PathOf(t)}  {text}" : PathOf(t));
                foreach (var c in t.children.ToList()) Walk(c);
            }
            foreach (var root in GameObject.All.Where(g => g && g.transform.parent == null).ToList()) Walk(root.transform);
            return string.Join(Environment.NewLine, lines);
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            internal void RunPending()
            {
                var count = queue.Count;
                while (count-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    /// <summary>What a component shows on the screen, for the dump command.</summary>
    public interface IShowable
    {
        string Shows();
    }
}
