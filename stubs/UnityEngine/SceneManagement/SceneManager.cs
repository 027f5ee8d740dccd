// Stand-in for UnityEngine.SceneManagement: loading builds the scene that the start registered under that name, on the next frame.
using System;
using System.Linq;
using UnityEngine.Engine;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct Scene
    {
        private readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && data.loaded;
        public int rootCount => data?.roots.Count ?? 0;
        /// <summary>
        /// Every scene reports -1 here; Unity gives -1 only for a scene that is not in the build
        /// settings.
        /// </summary>
        public int buildIndex => -1;
        /// <summary>
        /// The path is made up from the scene's name under Assets/Scenes, whereas Unity reports the
        /// scene asset's actual path.
        /// </summary>
        public string path => data == null ? null : "Assets/Scenes/" + data.name + ".unity";
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => data?.roots.Where(g => g).ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object obj) => obj is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>The stand-in's own member: registers the code that builds a scene's objects, as the scene file would.</summary>
        public static void RegisterScene(string name, Action build) => SceneData.Builders[name] = build;

        public static int sceneCount => SceneData.Loaded.Count;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => SceneData.QueueLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => SceneData.QueueLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => SceneData.QueueUnload(sceneName);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => SceneData.QueueUnload(scene.name);
        /// <summary>
        /// The options argument is ignored, so UnloadAllEmbeddedSceneObjects has no effect here,
        /// unlike in Unity.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => SceneData.QueueUnload(sceneName);

        public static Scene GetActiveScene() => new Scene(SceneData.Active);
        public static bool SetActiveScene(Scene scene)
        {
            var target = SceneData.Loaded.FirstOrDefault(s => s.handle == scene.handle);
            if (target == null) return false;
            var old = GetActiveScene();
            SceneData.Active = target;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(SceneData.Loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneAt(int index) => new Scene(SceneData.Loaded[index]);
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            var target = SceneData.Loaded.FirstOrDefault(s => s.handle == scene.handle);
            if (target == null || go.transform.parent != null) return;
            go.sceneData?.roots.Remove(go);
            go.sceneData = target;
            target.roots.Add(go);
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
    }
}
