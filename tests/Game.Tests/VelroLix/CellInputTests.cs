/*
 * Tests the cell-input filter on a map. Pointer presses and hover on a grid cell are republished
 * on the filter's output streams unless a map sprite under the pointer claims them, and right
 * after a window opens the sprite gets no clicks either. The test builds its scene by hand, fills
 * private fields by reflection, feeds the filter's input switches directly and records what it
 * publishes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Start;
using UniRx;
using UnityEngine;
using VelroLix;
using VelroLix.Values.Simple;
using VelroLix.Values.Simple.Prividex;
using Xunit;

namespace Game.Tests.VelroLix
{
    /// <summary>The registry's UI manager, as far as 008 uses it: it raises OnUiOpen and records closed windows.</summary>
    public class UiManagerDouble : IUiManager
    {
        public readonly List<GameObject> Closed = new List<GameObject>();
        public void Open(Uis ui) => OnUiOpen?.Invoke(ui);
        public void CloseUiInstance(GameObject uiInstance) => Closed.Add(uiInstance);
        public event OnUiOpenHandler OnUiOpen;
        public event OnBeforeUiCloseHandler OnBeforeUiClose { add { } remove { } }
        public event OnUiCloseHandler OnUiClose { add { } remove { } }
        public GameObject OpenArbitraryUi(Uis uiToOpen) => throw new NotSupportedException();
        public T OpenUiByPrefab<T>(T uiPrefab) where T : AbstractUiConfig => throw new NotSupportedException();
        public T OpenArbitraryUi<T>(T uiPrefab) where T : UnityEngine.Object, IUi => throw new NotSupportedException();
        public void CloseUiInstancesByType(Uis ui) { }
        public void CloseAllNonPersistentUis() { }
        public bool IsUiInstanceOpen(GameObject uiInstance) => false;
        public bool IsUiTypeOpen(Uis ui) => false;
        public bool IsAnyUiOpen() => false;
        public void CloseCurrentUiInstance() { }
    }

    /// <summary>A map sprite that claims the pointer when told to.</summary>
    public class SpriteListener : MonoBehaviour, ISpriteRendererClicksListener, ISpriteRendererMouseOverListener
    {
        /// <summary>
        /// Drives both CheckClicking and CheckMouseOver, so this one flag decides whether the
        /// sprite claims the pointer.
        /// </summary>
        public bool Hit;
        public readonly List<string> Log = new List<string>();
        public bool IsInteractable => true;
        public Transform Transform => transform;
        public Action OnClick => () => Log.Add("click");
        public Action OnRightClick => () => Log.Add("right");
        public Action OnOver => () => Log.Add("over");
        public Action OnNotOver => () => Log.Add("not over");
        public bool CheckClicking(Ray ray, RaycastHit raycastHit) => Hit;
        public bool CheckMouseOver(Ray ray, RaycastHit raycastHit) => Hit;
    }

    public class CellInputTests : EngineTest
    {
        [Fact]
        public void CellPressesAndHoverArePublishedUnlessASpriteUnderThePointerClaimsThem()
        {
            var registry = SceneBuilder.Asset<Convergence>();
            var ui = new UiManagerDouble();
            registry.Register(ui);
            var camera = SceneBuilder.Add<Camera>("Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);

            var map = new GameObject("Map");
            // The map is built inactive so the components added below do not wake up until their
            // private fields are filled.
            map.SetActive(false);
            var filter = map.AddComponent<CellsInteractionsFilter>();
            // Gives every private ScriptableObject-typed field of the filter a fresh instance of
            // its own; these supply the input switches and output streams that Field reads below.
            foreach (var field in typeof(CellsInteractionsFilter).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType)) field.SetValue(filter, ScriptableObject.CreateInstance(field.FieldType));
            var outOfScope = SceneBuilder.Asset<UnitReactiveStatelessValue>();
            var module = map.AddComponent<SpriteRendererColliderInputModule>();
            // -1 sets every bit of the layer mask, so no layer is left out of the sprite collider
            // check.
            module._spritesColliderLayer = -1;
            SceneBuilder.Set(module, "_isOutOfScope", outOfScope);
            SceneBuilder.Set(module, "_convergence", SceneBuilder.Asset<ConvergenceConnectorValue>(("_defaultState", registry)));
            map.SetActive(true);

            var collider = new GameObject("Building");
            // Placed at the world point under the current pointer, so a ray from the camera
            // through the pointer can meet its box collider.
            collider.transform.position = camera.ScreenToWorldPoint(Input.mousePosition);
            collider.AddComponent<BoxCollider>();
            // Kept inactive while the listener cache gets its collider transform and the sprite
            // child, so both are in place when it starts.
            collider.SetActive(false);
            SceneBuilder.Set(collider.AddComponent<SpriteRendererInputModuleListenersCache>(), "_colliderTransform", collider.transform);
            var sprite = SceneBuilder.Add<SpriteListener>("Sprite", collider.transform);
            collider.SetActive(true);
            Frames(2);

            T Field<T>(string name) => (T)typeof(CellsInteractionsFilter).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filter);
            var published = new List<string>();
            foreach (var (kind, output) in new[] { ("down", "_cellMouseDownGlobalGridCoords"), ("right", "_cellMouseRightDownGlobalGridCoords"), ("over", "_cellMouseOverGlobalGridCoords") })
                Field<Vector2IntReactiveStatelessValue>(output).ReactiveValue.Subscribe(c => published.Add(kind + " " + c));
            // Feeds all three pointer kinds the same cell on their coordinate switches and 7 on
            // their index switches.
            void Pointer(Vector2Int cell)
            {
                foreach (var kind in new[] { "Down", "RightDown", "Over" })
                {
                    Field<Vector2IntReactiveStatelessValue>($"_cellMouse{kind}GlobalGridCoordsSwitch").Publish(cell);
                    Field<IntReactiveStatelessValue>($"_cellMouse{kind}IndexSwitch").Publish(7);
                }
            }

            // Nothing claims the pointer yet, so one press, one right press and one hover are each
            // published for (3, 4), and the sprite only hears that the pointer is not over it.
            Pointer(new Vector2Int(3, 4));
            Assert.Equal(new[] { "down (3, 4)", "right (3, 4)", "over (3, 4)" }, published);
            Assert.Equal(new[] { "not over", "not over" }, sprite.Log);
            sprite.Log.Clear();

            // With the sprite claiming the pointer, the cell streams stay silent (still three
            // entries) and the sprite gets click, right and over instead.
            sprite.Hit = true;
            Pointer(new Vector2Int(5, 5));
            Assert.Equal(3, published.Count);
            Assert.Equal(new[] { "click", "right", "over" }, sprite.Log);
            sprite.Log.Clear();

            // Opening a window raises OnUiOpen. The cell (6, 6) sent right after is published
            // nowhere, and the sprite, though still claiming, gets no click, right or over. After
            // a frame and with the claim dropped, (7, 7) goes through on all three streams.
            ui.Open(Uis.MessageDisplay);
            Pointer(new Vector2Int(6, 6));
            Frames(1);
            sprite.Hit = false;
            Pointer(new Vector2Int(7, 7));
            Assert.Equal(new[] { "down (3, 4)", "right (3, 4)", "over (3, 4)", "down (7, 7)", "right (7, 7)", "over (7, 7)" }, published);
            Assert.Equal(new[] { "not over", "not over", "not over" }, sprite.Log);
        }
    }
}
