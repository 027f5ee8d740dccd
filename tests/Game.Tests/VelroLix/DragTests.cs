/*
 * Exercises three screen-space UI behaviours against a hand-built camera, event system and canvas.
 * The first is a drag handle that moves its window within borders. The second is a resizer that
 * grows a window from its top-left corner and hands control back to the dragger. The third is a
 * drag-and-drop manager that carries a graphic to a receiver. Mouse sets the pointer, optionally
 * holds the left button or clicks a path, then runs one frame.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelroLix;
using VelroLix.Values.Simple.Prividex;
using Xunit;

namespace Game.Tests.VelroLix
{
    public class CursorDouble : IMouseCursorController
    {
        public readonly List<MouseCursors> Set = new List<MouseCursors>();
        public void SetRegularCursorTo(MouseCursors mouseCursor) => Set.Add(mouseCursor);
        public bool SetSuperCursorTo(MouseCursors mouseCursor) => false;
        public MouseCursors GetCurrentSuperCursor() => MouseCursors.Unset;
    }

    public class BagReceiver : MonoBehaviour, IDragNDropReciever
    {
        public readonly List<string> Log = new List<string>();
        public void OnDraggingOver(RectTransform draggable, object package) => Log.Add("over " + package);
        public void OnStopDraggingOver(RectTransform draggable, object package) => Log.Add("left " + package);
        public void OnDrop(RectTransform draggable, object package) => Log.Add("drop " + package);
    }

    /// <summary>Screen-space UI: world units are screen pixels, the canvas covers 800x600 from the origin.</summary>
    public class DragTests : EngineTest
    {
        private readonly RectTransform canvas;

        public DragTests()
        {
            var camera = SceneBuilder.Add<Camera>("Camera");
            camera.tag = "MainCamera";
            // Half the screen height as orthographic size, with the camera centred on the screen's
            // middle, is what lines world units up with pixels.
            camera.orthographicSize = Screen.height / 2f;
            camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
            SceneBuilder.Add<EventSystem>("EventSystem");
            canvas = Rect("Canvas", null, 0, 0, 800, 600);
            canvas.gameObject.AddComponent<Canvas>();
        }

        private static RectTransform Rect(string name, Transform parent, float x, float y, float width, float height)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            // A zero pivot makes anchoredPosition the rectangle's bottom-left corner, which every
            // asserted position relies on.
            rect.pivot = Vector2.zero;
            rect.sizeDelta = new Vector2(width, height);
            rect.anchoredPosition = new Vector2(x, y);
            return rect;
        }

        private static void Mouse(float x, float y, bool held = false, string click = null)
        {
            typeof(Input).GetProperty("mousePosition").SetValue(null, new Vector3(x, y, 0));
            if (held) EngineLoop.Command("key Mouse0");
            if (click != null) EngineLoop.Command("click " + click);
            Frames(1);
        }

        private static T Asset<T>(object value) where T : ScriptableObject => SceneBuilder.Asset<T>(("_defaultState", value));

        [Fact]
        public void DraggerMovesTheWindowWithThePointerInsideTheBordersAndReportsTheDrag()
        {
            var window = Rect("Window", canvas, 100, 100, 200, 100);
            var finished = 0;
            var dragger = SceneBuilder.Add<SimpleDragger>("Handle", window, ("_target", window), ("_onDragFinish", new UnityEvent()),
                ("_topLeftBorder", Asset<Vector2IntValue>(new Vector2Int(10, 10))), ("_bottomRightBorder", Asset<Vector2IntValue>(new Vector2Int(10, 10))));
            var ended = Vector3.zero;
            dragger.OnDragEnded += d => ended = d;
            ((UnityEvent)typeof(SimpleDragger).GetField("_onDragFinish", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dragger)).AddListener(() => finished++);

            // Press at (150, 150), then move by (40.4, 25). The window goes from (100, 100) to
            // (140, 125), so the fraction of a pixel is not kept.
            Mouse(150, 150);
            dragger.OnPointerDown(null);
            Mouse(190.4f, 175);
            Assert.Equal(new Vector2(140, 125), window.anchoredPosition);
            // A move of (1850, -650) would put the window at (1950, -550). It is clamped to 800 -
            // 200 - 10 = 590 on the right and kept 10 from the bottom edge.
            Mouse(2000, -500);
            Assert.Equal(new Vector2(590, 10), window.anchoredPosition);
            // After release the pointer no longer moves the window. The reported drag is the whole
            // unclamped pointer travel since the press, and the finish event is raised once.
            dragger.OnPointerUp(null);
            Mouse(0, 600);
            Assert.Equal(new Vector2(590, 10), window.anchoredPosition);
            Assert.Equal((new Vector3(1850, -650, 0), 1), (ended, finished));
        }

        [Fact]
        public void ResizerGrowsTheWindowFromItsTopLeftCornerWhileTheButtonIsHeld()
        {
            var registry = SceneBuilder.Asset<Convergence>();
            var cursor = new CursorDouble();
            registry.Register(cursor);
            var window = Rect("Window", canvas, 100, 100, 200, 100);
            window.gameObject.AddComponent<Image>();
            var dragger = SceneBuilder.Add<SimpleDragger>("Handle", window);
            var sizes = new List<string>();
            Vector2UnityEvent Report(string what) { var e = new Vector2UnityEvent(); e.AddListener(s => sizes.Add(what + " " + s)); return e; }
            var resizer = window.gameObject.AddComponent<ResizableRectTransformBehaviour>();
            foreach (var (field, value) in new (string, object)[] { ("_transformToResize", window), ("_widthOfResizeArea", 10f), ("_minimumSize", new Vector2(150, 80)),
                         ("_onResizeStart", Report("start")), ("_onResizing", Report("resizing")), ("_onResizeFinish", Report("finish")),
                         ("_draggers", new[] { dragger }), ("_convergence", Asset<ConvergenceConnectorValue>(registry)) })
                SceneBuilder.Set(resizer, field, value);
            Frames(1);

            // (110, 190) lies within the 10-pixel resize area of both the left and top edges of a
            // window spanning 100..300 by 100..200, so the press starts a corner resize and
            // disables the dragger.
            Mouse(110, 190, held: true, click: "Canvas/Window");
            Assert.False(dragger.enabled);
            // Moving by (-30, +20) grows the size from 200 by 100 to 230 by 120, while the bottom
            // edge stays at 100.
            Mouse(80, 210, held: true);
            Assert.Equal((new Vector2(230, 120), new Vector2(85, 100)), (window.sizeDelta, window.anchoredPosition));
            Assert.Equal(MouseCursors.ResizeDiagonalNWSE, cursor.Set[^1]);
            // Releasing the button finishes the resize: the dragger is enabled again, the events
            // carry the start and final sizes, and the cursor returns to Regular.
            Mouse(80, 210);
            Assert.True(dragger.enabled);
            Assert.Equal(new[] { "start (200.00, 100.00)", "resizing (230.00, 120.00)", "finish (230.00, 120.00)" }, sizes);
            Assert.Equal(MouseCursors.Regular, cursor.Set[^1]);
        }

        [Fact]
        public void DraggedGraphicFollowsThePointerIsOfferedToTheReceiverUnderItAndIsDroppedThere()
        {
            var layer = Rect("Dragged", canvas, 0, 0, 800, 600);
            var bag = Rect("Bag", canvas, 500, 100, 100, 100);
            bag.gameObject.AddComponent<Image>();
            var receiver = bag.gameObject.AddComponent<BagReceiver>();
            var manager = SceneBuilder.Add<DragNDropManager>("DragNDrop", ("_draggedGraphicLayer", layer));
            Frames(1);

            var sword = Rect("Sword", null, 0, 0, 32, 32);
            manager.DragMe(sword).SetPackage("sword");
            // For a pointer at (50, 50) the dragged graphic sits at (70, 30), an offset of (20,
            // -20) from the pointer.
            Mouse(50, 50, held: true);
            Assert.Equal(new Vector3(70, 30, 0), sword.position);
            // The bag spans 500..600 by 100..200, so both held moves report over. Releasing inside
            // it drops the package there, then reports leaving, and destroys the sword.
            Mouse(550, 150, held: true);
            Mouse(560, 150, held: true);
            Mouse(550, 150);
            Assert.Equal(new[] { "over sword", "over sword", "drop sword", "left sword" }, receiver.Log);
            Assert.False(manager.IsDragging);
            Assert.True(sword == null);

            var shield = Rect("Shield", null, 0, 0, 32, 32);
            RectTransform putBack = null;
            // With a destroy action set, a release over empty canvas hands the shield to that
            // action instead of destroying it, and the bag hears nothing.
            manager.DragMe(shield).SetPackage("shield").SetDestroyDraggableAction(t => putBack = t);
            Mouse(50, 50);
            Assert.Same(shield, putBack);
            Assert.Equal(4, receiver.Log.Count);
        }
    }
}
