using System;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Start;
using UnityEngine.Engine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Services
{
    /// <summary>Loads the "Services" scene as SystemController does, with the registry the boot makes.</summary>
    public abstract class ServicesTest : EngineTest
    {
        protected ServicesTest() => LoadServices();

        protected static void LoadServices()
        {
            Boot.RegisterScenes();
            SceneBuilder.Asset<MainConvergence>(("convergence", Boot.Registry));
            SceneManager.LoadScene("Services");
            Frames(1);
        }

        protected static T Ask<T>() => Boot.Registry.Ask<T>();

        /// <summary>A test double of a module of another part, registered in the registry.</summary>
        protected static T Register<T>(out Fake<T> fake, params (string member, Func<object[], object> answer)[] answers) where T : class
        {
            var proxy = Fake<T>.Of(out fake, answers);
            Boot.Registry.Register(proxy);
            return proxy;
        }
    }
}
