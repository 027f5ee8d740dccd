using System;
using System.Reflection;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;

namespace Game.Tests.CommonUi
{
    /// <summary>A test double for an interface the program's module would provide: each call goes to <see cref="On"/>.</summary>
    public class Fake : DispatchProxy
    {
        private Func<MethodInfo, object[], object> on;
        protected override object Invoke(MethodInfo method, object[] args) => on(method, args);

        public static T Of<T>(Func<MethodInfo, object[], object> on)
        {
            var fake = Create<T, Fake>();
            ((Fake)(object)fake).on = on;
            return fake;
        }
    }

    public abstract class UiTest : EngineTest
    {
        /// <summary>A new registry reached through MainConvergence, holding the given services.</summary>
        protected static Convergence Registry(params object[] services)
        {
            var registry = SceneBuilder.Asset<Convergence>();
            SceneBuilder.Asset<MainConvergence>(("convergence", registry));
            foreach (var service in services) registry.Register(service);
            return registry;
        }

        protected static RectTransform Rect(string name, Transform parent = null, float width = 100, float height = 100)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        /// <summary>A stepper with its input field and down, up and maximum buttons as children.</summary>
        protected static NumericStepper Stepper(string name, Transform parent = null)
        {
            var go = Rect(name, parent).gameObject;
            go.SetActive(false);
            var stepper = go.AddComponent<NumericStepper>();
            SceneBuilder.Set(stepper, "inputField", Rect("Input", go.transform).gameObject.AddComponent<TMP_InputField>());
            foreach (var (field, child) in new[] { ("decreaseButton", "Down"), ("increaseButton", "Up"), ("maximumButton", "Max") })
                SceneBuilder.Set(stepper, field, Rect(child, go.transform).gameObject.AddComponent<Button>());
            go.SetActive(true);
            return stepper;
        }

        /// <summary>A console command (click, type) and the frame that applies it.</summary>
        protected static void Do(string command)
        {
            EngineLoop.Command(command);
            Frames(1);
        }
    }
}
