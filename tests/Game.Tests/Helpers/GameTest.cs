using System;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Common.Interfaces;
using Start;
using UnityEngine.SceneManagement;

namespace Game.Tests.Helpers
{
    public abstract class GameTest : EngineTest
    {
        /// <summary>
        /// Boots the program as Start does, with the given services in the registry (and an extra
        /// mandatory scene), and runs until SystemController reports all ready.
        /// </summary>
        protected static Convergence BootGame(Action scene, params object[] services)
        {
            Boot.RegisterScenes();
            // Only the helpers' scene: the services and the sign-in wait for the game server.
            Boot.MandatoryScenes.RemoveAll(name => name != "Helpers");
            SceneManager.RegisterScene("StandaloneTargetAdditions", () => { });
            foreach (var service in services) Boot.Registry.Register(service);
            if (scene != null)
            {
                SceneManager.RegisterScene("Test", scene);
                Boot.MandatoryScenes.Add("Test");
            }
            SceneManager.LoadScene("Preloader");
            // Objects a test adds afterwards must not land in the Preloader scene, which goes away.
            RunUntil(() => Boot.Registry.Ask<IOnAllReadyNotifier>()?.IsReady == true && !SceneManager.GetSceneByName("Preloader").IsValid());
            return Boot.Registry;
        }

        protected static Convergence BootGame(params object[] services) => BootGame(null, services);
    }
}
