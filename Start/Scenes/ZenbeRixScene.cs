using UnityEngine;
using ZenbeRix.Common.Universal;

namespace Start.Scenes
{
    /// <summary>
    /// The ZenbeRix modules: the static facades (in "Main", so they wake before the mandatory scenes' modules
    /// register through them) and, in their own mandatory scene, the services and generic windows.
    /// </summary>
    internal static class ZenbeRixScene
    {
        public static void Universal()
        {
            SceneBuilder.Add<Shortcuts>("Shortcuts", ("_convergence", Boot.Registry));
            SceneBuilder.Add<CoroutineUtils>("CoroutineUtils");
        }

        public static void Build()
        {
        }
    }
}
