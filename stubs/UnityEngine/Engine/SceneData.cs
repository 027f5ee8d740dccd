// Stand-in engine internals: a loaded scene and its root objects; scenes are built by the code the start registered under their names.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Engine
{
    internal sealed class SceneData
    {
        private static int nextHandle;
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static readonly List<(SceneData scene, AsyncOperation op)> pendingUnloads = new List<(SceneData, AsyncOperation)>();
        private static SceneData building;
        internal static SceneData Active;
        internal static readonly SceneData DontDestroyOnLoad = new SceneData("DontDestroyOnLoad");

        internal readonly string name;
        internal readonly int handle = ++nextHandle;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal bool loaded;

        private SceneData(string name) { this.name = name; }

        internal static SceneData ForNewObjects => building ?? Active ?? (Active = CreateDefault());

        private static SceneData CreateDefault()
        {
            var scene = new SceneData("Untitled") { loaded = true };
            Loaded.Add(scene);
            return scene;
        }

        internal static void Reset()
        {
            Loaded.Clear();
            pendingLoads.Clear();
            pendingUnloads.Clear();
            DontDestroyOnLoad.roots.Clear();
            Active = null;
            building = null;
        }

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (!Builders.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            var op = new SceneOperation();
            pendingLoads.Add((name, mode, op));
            return op;
        }

        internal static AsyncOperation QueueUnload(string name)
        {
            // Any loaded scene can be queued for unloading here, including the only one left,
            // unlike Unity, which refuses to unload the last loaded scene and tells you to load
            // another instead.
            var scene = Loaded.FirstOrDefault(s => s.name == name);
            if (scene == null) return null;
            var op = new SceneOperation();
            pendingUnloads.Add((scene, op));
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var (scene, op) in pendingUnloads.ToList())
            {
                pendingUnloads.RemoveAt(0);
                Unload(scene);
                ((SceneOperation)op).Finish();
            }
            foreach (var (name, mode, op) in pendingLoads.ToList())
            {
                pendingLoads.RemoveAt(0);
                Load(name, mode);
                ((SceneOperation)op).Finish();
            }
        }

        internal static SceneData Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in Loaded.ToList()) Unload(old);
            var scene = new SceneData(name);
            Loaded.Add(scene);
            if (Active == null || mode == LoadSceneMode.Single) Active = scene;
            var outer = building;
            building = scene;
            try { Builders[name](); }
            finally { building = outer; }
            scene.loaded = true;
            SceneManager.RaiseLoaded(new Scene(scene), mode);
            return scene;
        }

        private static void Unload(SceneData scene)
        {
            foreach (var root in scene.roots.ToList())
            {
                if (root.dontDestroyOnLoad) { scene.roots.Remove(root); DontDestroyOnLoad.roots.Add(root); root.sceneData = DontDestroyOnLoad; continue; }
                Lifecycle.DestroyGameObject(root);
            }
            scene.loaded = false;
            Loaded.Remove(scene);
            if (Active == scene) Active = Loaded.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(scene));
        }

        private sealed class SceneOperation : AsyncOperation
        {
            internal void Finish() => Complete();
        }
    }
}
