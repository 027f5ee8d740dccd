/*
 * Tests several reusable UI and runtime pieces. They are the game-object pool in its growing and
 * strict modes, a list that reports only the rows inside its viewport, and tab groups that show
 * one page and reorder buttons so the chosen one is drawn on top. They also cover a queue that
 * runs coroutine tasks one after another on the frame loop, and a version label and a fading modal
 * that closes through the window manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence;
using Start;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VelroLix;
using VelroLix.Common;
using VelroLix.Common.UI.OptimizedList;
using VelroLix.Values.Simple.Prividex;
using Xunit;

namespace Game.Tests.VelroLix
{
    public class PooledProbe : MonoBehaviour, IPoolObject
    {
        public readonly List<string> Log = new List<string>();
        public void OnAfterCreatedInPool() => Log.Add("created");
        public void OnBeforeExitPool() => Log.Add("exit");
        public void OnBeforeReturnToPool() => Log.Add("return");
    }

    public class UiWidgetTests : EngineTest
    {
        private static RectTransform Rect(string name, Transform parent = null, float width = 100, float height = 100)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            if (parent != null) rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        [Fact]
        public void GameObjectPoolHandsOutTheOldestIdleInstanceGrowsWhenLambAndRefusesWhenBitch()
        {
            SceneBuilder.Add<Camera>("Camera").tag = "MainCamera";
            var coin = new GameObject("Coin");
            coin.AddComponent<PooledProbe>();
            var pool = SceneBuilder.Asset<GameObjectPool>(("Type", PoolType.Lamb),
                ("_assetsInPool", new[] { new GameObjectPoolStruct { Prototype = coin, Times = 2 } }));
            var ready = false;
            // Initialization runs over frames, so the test waits for IsInitialized to turn true
            // before taking instances.
            pool.IsInitialized.Subscribe(v => ready = v);
            pool.Initialize();
            RunUntil(() => ready);

            var a = pool.GetNewInstanceOf(coin);
            var b = pool.GetNewInstanceOf<PooledProbe>(coin).gameObject;
            var c = pool.GetNewInstanceOf(coin);
            // All four objects are distinct, so a third instance was made beyond the two prepared
            // copies, and none of them is the prototype itself.
            Assert.Equal(3, new[] { a, b, c, coin }.Distinct().Count() - 1);
            // This is the order of lifecycle calls on a prepared instance: returned to the pool,
            // then created, then taken out.
            Assert.Equal(new[] { "return", "created", "exit" }, a.GetComponent<PooledProbe>().Log);
            // A returned instance is parented under the pool's object and is the one handed out
            // next, since it is the only idle one.
            pool.ReturnInstanceToPool(coin, a);
            Assert.Equal("GameObjectPool", a.transform.parent.name);
            Assert.Same(a, pool.GetNewInstanceOf(coin));

            var strict = SceneBuilder.Asset<GameObjectPool>(("Type", PoolType.Bitch),
                ("_assetsInPool", new[] { new GameObjectPoolStruct { Prototype = coin, Times = 1 } }));
            strict.Initialize();
            Frames(2);
            var only = strict.GetNewInstanceOf(coin);
            // The strict pool with one copy refuses a second request, any unknown prototype, and
            // the return of an instance it never gave out.
            Assert.Throws<ApplicationException>(() => strict.GetNewInstanceOf(coin));
            Assert.Throws<ApplicationException>(() => strict.GetNewInstanceOf(new GameObject("Gem")));
            strict.ReturnInstanceToPool(coin, only);
            Assert.Throws<ApplicationException>(() => strict.ReturnInstanceToPool(coin, a));
        }

        [Fact]
        public void OptimizedListReportsOnlyTheRowsInTheViewportAsItScrolls()
        {
            var root = Rect("List");
            var content = Rect("Content", root, 100, 0);
            var viewport = Rect("Viewport", root, 100, 50);
            var list = SceneBuilder.Add<OptimizedList>("OptimizedList", ("_layout", OptimizedListLayout.List), ("_elementWidth", 100f),
                ("_elementHeight", 20f), ("_parent", content), ("_container", content), ("_viewportRect", viewport),
                ("_scrollRect", root.gameObject.AddComponent<ScrollRect>()), ("_onElementStateChangeUnityEvent", new OptimizedListElementStateUnityEvent()));
            var events = new List<OptimizedListElementState>();
            list.OnElementStateChangeEvent += events.Add;

            // Ten rows of height 20 make the content 200 high, and a 50-high viewport at the top
            // overlaps rows 0..2 (0..60).
            list.Initialize(10);
            list.UpdateElementsVisibility();
            Assert.Equal(200f, content.rect.height);
            Assert.Equal(new[] { 0, 1, 2 }, events.Select(e => e.Index));
            events.Clear();
            // Scrolling to the bottom shows content 150..200, so rows 0..2 are reported hidden and
            // rows 7..9 shown. Row 7's rect sits at y = -7 * 20 = -140, with rows growing
            // downwards.
            root.GetComponent<ScrollRect>().normalizedPosition = Vector2.zero;
            list.UpdateElementsVisibility();
            Assert.Equal(new[] { "0 False", "1 False", "2 False", "7 True", "8 True", "9 True" }, events.Select(e => e.Index + " " + e.IsVisible));
            Assert.Equal(new Rect(0, -140, 100, 20), events[3].Rect);
        }

        [Fact]
        public void TabsShowOneContentAndDrawTheChosenButtonOnTop()
        {
            var bar = Rect("Bar");
            var buttons = new[] { Rect("Items", bar), Rect("Skills", bar), Rect("Quests", bar) };
            var contents = new[] { new GameObject("ItemsPage"), new GameObject("SkillsPage") };
            Sprite active = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), inactive = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            // Only Items and Skills are tabs here, and index 1 starts with Skills' page active and
            // its button on the active sprite.
            var tabs = SceneBuilder.Add<TabGroup>("Tabs", ("_buttonTransforms", buttons.Take(2).Cast<Transform>().ToArray()), ("_contents", contents),
                ("_relatedButtonsGraphics", buttons.Take(2).Select(b => b.gameObject.AddComponent<Image>()).ToArray()),
                ("_activeTab", active), ("_inactiveTab", inactive), ("_initiallyActiveTabIndex", 1));
            Frames(1);
            Assert.Equal((false, true), (contents[0].activeSelf, contents[1].activeSelf));
            Assert.Equal((inactive, active), (buttons[0].GetComponent<Image>().sprite, buttons[1].GetComponent<Image>().sprite));
            tabs.ShowTab(0);
            Assert.Equal((true, false), (contents[0].activeSelf, contents[1].activeSelf));
            // The chosen button becomes the last of the bar's three children, which is drawn on
            // top.
            Assert.Equal(2, buttons[0].GetSiblingIndex());

            var order = SceneBuilder.Add<TabsGroupController>("Order", ("_tabsOrderedFromLeftToRight", buttons));
            Frames(1);
            // The controller reverses the left-to-right order among siblings, so the leftmost
            // button draws over the others.
            Assert.Equal(new[] { "Quests", "Skills", "Items" }, Enumerable.Range(0, 3).Select(i => bar.GetChild(i).name));
            // Clicking Quests moves it to the end and leaves the other two in their existing
            // order.
            order.OnClick(buttons[2]);
            Assert.Equal(new[] { "Skills", "Items", "Quests" }, Enumerable.Range(0, 3).Select(i => bar.GetChild(i).name));
        }

        [Fact]
        public void QueuedTasksRunOneAfterAnotherOnTheFrameLoop()
        {
            var queuer = SceneBuilder.Asset<MainThreadTasksQueuer>();
            var log = new List<string>();
            IEnumerator Load() { log.Add("load 1"); yield return 1; log.Add("load 2"); yield return WaitTill.NextFrame; yield return 3; }
            IEnumerator Save() { log.Add("save"); yield return null; }
            // Save starts at once on scheduling, while Load waits until Save is done.
            queuer.ScheduleTask<Unit>(Save).Subscribe(_ => log.Add("saved"));
            queuer.ScheduleTask<int>(Load).Subscribe(v => log.Add("got " + v));
            Assert.Equal(new[] { "save" }, log);
            Frames(8);
            // Every value a task yields except WaitTill.NextFrame reaches its subscriber in order:
            // Save's null gives its Unit, and Load's 1 and 3 give its two results.
            Assert.Equal(new[] { "save", "saved", "load 1", "got 1", "load 2", "got 3" }, log);
        }

        [Fact]
        public void ATaskThatThrowsLeavesTheQueueRunningTheTasksAfterIt()
        {
            var queuer = SceneBuilder.Asset<MainThreadTasksQueuer>();
            var log = new List<string>();
            IEnumerator Broken() { yield return WaitTill.NextFrame; throw new InvalidOperationException("a broken graphic"); }
            IEnumerator Load() { log.Add("load"); yield return 2; }
            queuer.ScheduleTask<int>(Broken).Subscribe(v => log.Add("got " + v));
            queuer.ScheduleTask<int>(Load).Subscribe(v => log.Add("got " + v));
            Frames(5);
            // The broken task's subscriber gets nothing, and Load still runs and delivers 2.
            Assert.Equal(new[] { "load", "got 2" }, log);
        }

        [Fact]
        public void BuildVersionIsShownAndTheModalFadesInHandsOverItsContentAndClosesThroughTheUiManager()
        {
            var version = SceneBuilder.Asset<ProjectVersion>(("_versionText", new TextAsset("1.4.2")));
            var label = SceneBuilder.Add<Text>("Version");
            SceneBuilder.Add<BuildVersionShower>("BuildVersionShower", ("_text", label), ("_projectVersion", version));

            var registry = SceneBuilder.Asset<Convergence>();
            var ui = new UiManagerDouble();
            registry.Register(ui);
            var background = SceneBuilder.Add<Image>("Background");
            var content = Rect("Content");
            var modal = SceneBuilder.Add<FadingModalView>("Modal", ("_convergence", SceneBuilder.Asset<ConvergenceConnectorValue>(("_defaultState", registry))),
                ("_fadingBg", background), ("_contentRoot", content));
            Frames(1);
            // The version text gains a leading v, and the background starts fully transparent.
            Assert.Equal("v1.4.2", label.text);
            Assert.Equal(0f, background.color.a);

            var log = new List<string>();
            modal.Show(root => log.Add("shown " + root.name), () => log.Add("hiding"), () => log.Add("closed"));
            // 60 frames of 0.02 s make 1.2 s. By then the show callback has received the content
            // root, and the background has faded to alpha 0.25.
            Frames(60, 0.02f);
            Assert.Equal(new[] { "shown Content" }, log);
            Assert.Equal(0.25f, background.color.a, 3);
            // Hide calls the hiding callback at once. The closed callback comes after the
            // fade-out, and the modal's object is closed through the UI manager.
            modal.Hide();
            Assert.Equal("hiding", log.Last());
            Frames(60, 0.02f);
            Assert.Equal(new[] { "shown Content", "hiding", "closed" }, log);
            Assert.Equal(new[] { modal.gameObject }, ui.Closed);
        }
    }
}
