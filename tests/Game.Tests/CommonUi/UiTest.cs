/*
 * Helpers shared by UI tests: a fresh service registry that MainConvergence reaches, bare
 * RectTransform objects of a chosen size, and a NumericStepper assembled with its input field and
 * buttons.
 */
using System;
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
    public abstract class UiTest : EngineTest
    {
        /// <summary>A new registry reached through MainConvergence, holding the given services.</summary>
        protected static Convergence Registry(params object[] services)
        {
            var registry = SceneBuilder.Asset<Convergence>();
            // The MainConvergence asset is bound to the new registry, so code going through
            // MainConvergence finds these services.
            SceneBuilder.Asset<MainConvergence>(("convergence", registry));
            foreach (var service in services) registry.Register(service);
            return registry;
        }

        protected static RectTransform Rect(string name, Transform parent = null, float width = 100, float height = 100)
        {
            // Passing typeof(RectTransform) makes the object's transform a RectTransform, so the
            // cast holds.
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        /// <summary>A stepper with its input field and down, up and maximum buttons as children.</summary>
        protected static NumericStepper Stepper(string name, Transform parent = null)
        {
            var go = Rect(name, parent).gameObject;
            // Unity defers Awake on an inactive object until it is activated, so the stepper only
            // wakes after all of its references are set.
            go.SetActive(false);
            var stepper = go.AddComponent<NumericStepper>();
            SceneBuilder.Set(stepper, "inputField", Rect("Input", go.transform).gameObject.AddComponent<TMP_InputField>());
            // Each pair names a serialized field of the stepper and the child object built for it.
            foreach (var (field, child) in new[] { ("decreaseButton", "Down"), ("increaseButton", "Up"), ("maximumButton", "Max") })
                SceneBuilder.Set(stepper, field, Rect(child, go.transform).gameObject.AddComponent<Button>());
            go.SetActive(true);
            return stepper;
        }
    }
}
