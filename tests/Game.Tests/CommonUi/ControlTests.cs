/*
 * Builds the shared UI controls in a scene, drives them with text commands such as "click" and
 * "type", and checks the state each control ends in. The controls are tab groups, scroll
 * indicators, the tutorial highlight, the numeric stepper and its mobile copy, toggle bindings,
 * tinted buttons, the canvas-group fade and the custom layout groups. SceneBuilder creates objects
 * and fills private serialized fields by name. Some objects are kept inactive while their fields
 * are set and switched on afterwards. Frames advances the engine for timed behaviour, and one test
 * registers an ITweener that reaches its target at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using ScrollIndicators = Prividex.Code.Common.UI.ScrollIndicators.ScrollIndicators;
using TutorialHighlight = Prividex.Code.Common.UI.TutorialHighlight.TutorialHighlight;

namespace Game.Tests.CommonUi
{
    public class ControlTests : UiTest
    {
        [Fact]
        public void ClickedTabIsTheOnlyActiveOneAndSwitchesItsLinkedObjects()
        {
            // Tabs are created as children of the group so that "click Tabs/C" can find them by
            // path.
            var group = SceneBuilder.Add<TabGroup>("Tabs");
            var activated = new List<string>();
            group.OnTabActivation += tab => activated.Add(tab.name);
            var linked = new GameObject("Linked");
            var roots = new List<GameObject>();
            // Collects each tab's on and off state roots in creation order, two per tab, for the
            // activeSelf check below.
            GameObject Root(string name) { roots.Add(new GameObject(name)); return roots.Last(); }
            Tab NewTab(string name, bool active, params GameObject[] links) => SceneBuilder.Add<Tab>(name, group.transform, ("tabGroup", group),
                ("isActive", active), ("activeStateRoot", Root(name + "On")), ("inactiveStateRoot", Root(name + "Off")), ("linkActivityWithThese", links.ToList()));
            // A second tab set active in the scene is switched off: the first current one stays the only one.
            var tabs = new[] { NewTab("A", true), NewTab("B", true), NewTab("C", false, linked) };
            Assert.Equal(new[] { true, false, false }, tabs.Select(t => t.IsActive));
            Assert.False(linked.activeSelf);

            Command("click Tabs/C");
            Assert.Equal(new[] { false, false, true }, tabs.Select(t => t.IsActive));
            // The pairs read (on, off) per tab: A and B show their off root, and C shows its on
            // root.
            Assert.Equal(new[] { false, true, false, true, true, false }, roots.Select(r => r.activeSelf));
            Assert.True(linked.activeSelf);
            Command("click Tabs/A");
            Assert.Same(tabs[0], group.CurrentlyActiveTab);
            Assert.False(linked.activeSelf);
            // A is reported once at start-up and then on each click; B is never reported.
            Assert.Equal(new[] { "A", "C", "A" }, activated);
        }

        [Fact]
        public void ScrollIndicatorsShowWhereTheContentCanScrollAndTheirButtonsScrollThere()
        {
            // The registered ITweener ignores duration and calls the setter (argument 1) with the
            // target value (argument 2) at once, so each button click finishes scrolling in the
            // same call.
            Registry(Fake<ITweener>.Of(("TweenAnythingTo", a =>
            {
                ((TweenerSetter<float>)a[1])((float)a[2]);
                return Fake<ITween>.Of();
            })));
            var viewport = Rect("Viewport");
            var content = Rect("Content", viewport, 100, 300);
            var scroll = SceneBuilder.Add<MyScrollRect>("Scroll", ("m_Content", content), ("m_Viewport", viewport));
            GameObject up = new GameObject("UpArrow"), down = new GameObject("DownArrow");
            SceneBuilder.Add<ScrollIndicators>("Indicators", ("upIndicator", up), ("downIndicator", down), ("viewport", viewport), ("scrollRect", scroll),
                ("upButton", SceneBuilder.Add<Button>("Up")), ("downButton", SceneBuilder.Add<Button>("Down")));
            // Two frames let the layout and the indicators update before the first check.
            Frames(2);
            // The content starts at the top and overflows, so only the down indicator shows.
            Assert.Equal((false, true), (up.activeSelf, down.activeSelf));

            Command("click Down");
            // Down scrolls straight to the bottom, normalized position 0, which swaps the
            // indicators.
            Assert.Equal(0, scroll.verticalNormalizedPosition);
            Assert.Equal((true, false), (up.activeSelf, down.activeSelf));
            Command("click Up");
            Assert.Equal((false, true), (up.activeSelf, down.activeSelf));
            // Once the content is only 80 high, setting a position hides both indicators because
            // nothing is left to scroll.
            content.sizeDelta = new Vector2(100, 80);
            scroll.verticalNormalizedPosition = 0.5f;
            Assert.Equal((false, false), (up.activeSelf, down.activeSelf));
        }

        [Fact]
        public void TutorialHighlightCutsOutTheGivenWorldRectangle()
        {
            var shade = new GameObject("Shade");
            // The shade root starts inactive so the test can see ApplyHighlight switch it on.
            shade.SetActive(false);
            var panel = Rect("Panel", null, 400, 300);
            // The panel is moved off the origin, so a matching cutout position shows the rectangle
            // is placed in world space rather than relative to the panel.
            panel.position = new Vector3(100, 50, 0);
            var cutout = Rect("Cutout", panel);
            var highlight = SceneBuilder.Add<TutorialHighlight>("Highlight", ("root", shade), ("cutout", cutout));

            highlight.ApplyHighlight(new Vector3(130, 40, 0), new Vector2(40, 20));
            Assert.True(shade.activeSelf);
            Assert.Equal(new Vector3(130, 40, 0), cutout.position);
            Assert.Equal(new Vector2(40, 20), cutout.rect.size);
            highlight.RemoveHighlight();
            Assert.False(shade.activeSelf);
        }

        [Fact]
        public void StepperStaysWithinItsBoundsStepsAndTakesTypedNumbers()
        {
            var stepper = Stepper("Stepper");
            var input = stepper.GetComponentInChildren<TMP_InputField>();
            var seen = new List<decimal>();
            var seenWhole = new List<int>();
            stepper.OnValueChangeDecimal += seen.Add;
            stepper.OnValueChange += seenWhole.Add;
            // The arguments read as minimum 0, maximum 10, current 12 and step 4. The current
            // value is clamped to 10, and neither event fires.
            stepper.SetValuesWithoutNotify(0, 10, 12, 4);
            Assert.Equal((10m, "10"), (stepper.CurrentValue, input.text));

            // Tracing from 10: Up is disabled and raises nothing, and Down gives 6, then 2, then
            // clamps to 0. "7,5" is read with a comma decimal as 7.5, "seven" is rejected without
            // an event, and Max jumps to 10.
            foreach (var command in new[] { "click Stepper/Up", "click Stepper/Down", "click Stepper/Down", "click Stepper/Down",
                         "type Stepper/Input 7,5", "type Stepper/Input seven", "click Stepper/Max" })
                Command(command);
            Assert.Equal(new[] { 6m, 2m, 0m, 7.5m, 10m }, seen);
            // The whole-number event receives 7 where the decimal event receives 7.5.
            Assert.Equal(new[] { 6, 2, 0, 7, 10 }, seenWhole);
            // At the maximum the Up button is not interactable.
            Assert.False(stepper.transform.Find("Up").GetComponent<Button>().interactable);

            // SetValues raises the event, but the second identical call adds none because the
            // value does not change, giving six events in all.
            stepper.SetValues(1, 5, 3, 1);
            stepper.SetValues(1, 5, 3, 1);
            Assert.Equal((3, "3"), (stepper.GetCurrentValue(), input.text));
            Assert.Equal(3m, seen.Last());
            Assert.Equal(6, seen.Count);
        }

        [Fact]
        public void MobilizedStepperStartsFromTheOriginalAndWritesItsChangesBack()
        {
            // The shade copy is looked for among the canvas children, under the "(Clone)" name
            // that Instantiate gives.
            var canvas = Rect("Canvas");
            canvas.gameObject.AddComponent<Canvas>();
            var original = Stepper("Original", canvas);
            original.SetValues(0, 50, 10, 5);
            var originalChanges = new List<int>();
            original.OnValueChange += originalChanges.Add;
            var originalMaxRoot = new GameObject("OriginalMax");
            originalMaxRoot.SetActive(false);

            var panel = Rect("Panel", canvas).gameObject;
            panel.SetActive(false);
            var mobilized = Stepper("Mobile", panel.transform);
            var mobilizedMaxRoot = new GameObject("MobileMax");
            var shadeProto = Rect("Shade", panel.transform);
            SceneBuilder.Set(panel.AddComponent<NumericStepperMobilizer>(), "originalStepper", original);
            foreach (var (field, value) in new (string, object)[] { ("mobilizedStepper", mobilized), ("mobilizedTransform", panel.transform),
                         ("shadeProto", shadeProto), ("originalMaximumButtonRoot", originalMaxRoot), ("mobilizedMaximumButtonRoot", mobilizedMaxRoot) })
                SceneBuilder.Set(panel.GetComponent<NumericStepperMobilizer>(), field, value);
            // Activation copies the original's minimum, maximum, current value and step into the
            // mobile stepper, and shows an active copy of the shade while the prototype stays
            // hidden.
            panel.SetActive(true);
            Transform ShadeCopy() => canvas.Cast<Transform>().FirstOrDefault(t => t.name == "Shade(Clone)");
            Assert.Equal((0m, 50m, 10m, 5m), (mobilized.MinimumValue, mobilized.MaximumValue, mobilized.CurrentValue, mobilized.StepValue));
            Assert.True(ShadeCopy().gameObject.activeSelf);
            Assert.False(shadeProto.gameObject.activeSelf);
            // The mobile Max root was created active and is inactive after activation, matching
            // the original's root.
            Assert.False(mobilizedMaxRoot.activeSelf);

            // A step on the mobile stepper, 10 to 15, is written back to the original, which
            // raises its event once.
            Command("click Canvas/Panel/Mobile/Up");
            Assert.Equal(15m, original.CurrentValue);
            Assert.Equal(new[] { 15 }, originalChanges);
            // After the panel is deactivated, the shade copy is gone only once a frame has passed.
            panel.SetActive(false);
            Frames(1);
            Assert.Null(ShadeCopy());
        }

        [Fact]
        public void ToggleCopiesEachBindTheirOwnLabel()
        {
            var prototype = SceneBuilder.Add<Toggle>("Toggle");
            var label = Rect("Label", prototype.transform).gameObject.AddComponent<TextMeshProUGUI>();
            SceneBuilder.Set(prototype.gameObject.AddComponent<ToggleBindings>(), "label", label);
            var container = new GameObject("Container");
            // Each copy's ToggleBindings.Label refers to the copy's own child label, so setting it
            // leaves the prototype's label empty.
            var copies = new[] { "Ruby", "Topaz" }.Select(text =>
            {
                var copy = UnityEngine.Object.Instantiate(prototype, container.transform);
                copy.GetComponent<ToggleBindings>().Label.text = text;
                return copy;
            }).ToList();
            Assert.Equal(new[] { "Ruby", "Topaz" }, copies.Select(c => c.GetComponentInChildren<TextMeshProUGUI>().text));
            Assert.Equal("", label.text);
        }

        [Fact]
        public void ButtonTintBrightnessAndAlphaReachItsTexts()
        {
            var go = Rect("Button").gameObject;
            // The button is added while inactive and switched on only after its label exists.
            go.SetActive(false);
            var text = Rect("Label", go.transform).gameObject.AddComponent<TextMeshProUGUI>();
            text.color = new Color(1, 0.5f, 0, 1);
            var button = go.AddComponent<ButtonWithTintSync>();
            go.SetActive(true);

            // When not interactable, RGB is scaled by about 0.78 (1 to 0.78, 0.5 to 0.39) and
            // alpha is halved. Turning interactable back on restores the original color.
            button.interactable = false;
            Assert.Equal(new[] { 0.78f, 0.39f, 0f, 0.5f }, Rgba(text.color));
            button.interactable = true;
            Assert.Equal(new[] { 1f, 0.5f, 0f, 1f }, Rgba(text.color));
        }

        /// <summary>
        /// Rounds each channel to two decimals so tinted colors compare without float noise.
        /// </summary>
        private static float[] Rgba(Color c) => new[] { c.r, c.g, c.b, c.a }.Select(v => (float)Math.Round(v, 2)).ToArray();

        [Fact]
        public void CanvasGroupFadeFollowsItsRuleAndANewFadeCutsTheRunningOneShort()
        {
            // Rule is a private nested type, so the list and its entries are built by reflection
            // and their private fields are set by name.
            var ruleType = typeof(CanvasGroupAlphaTweener).GetNestedType("Rule", BindingFlags.NonPublic);
            var rules = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ruleType));
            var completed = new List<string>();
            // Rule "out" fades to 0 over 1 second with no delay; rule "in" fades to 1 over 0.1
            // seconds after a 0.1 second delay.
            foreach (var (name, alpha, duration, delay) in new[] { ("out", 0f, 1f, 0f), ("in", 1f, 0.1f, 0.1f) })
            {
                var rule = Activator.CreateInstance(ruleType, true);
                var onComplete = new UnityEvent();
                onComplete.AddListener(() => completed.Add(name));
                foreach (var (field, value) in new (string, object)[] { ("targetAlphaValue", alpha), ("durationSeconds", duration), ("delaySeconds", delay), ("onComplete", onComplete) })
                    SceneBuilder.Set(rule, field, value);
                rules.Add(rule);
            }
            var group = SceneBuilder.Add<CanvasGroup>("Group");
            var tweener = SceneBuilder.Add<CanvasGroupAlphaTweener>("Tweener", ("canvasGroup", group), ("rules", rules));

            // Ten frames into the one-second fade, alpha sits strictly between the ends.
            tweener.Tween(0);
            Frames(10);
            var halfway = group.alpha;
            Assert.InRange(halfway, 0.1f, 0.9f);
            // Starting "in" stops the running fade at once, and three frames later alpha still
            // holds where "out" left it.
            tweener.Tween(1);
            Frames(3);
            Assert.Equal(halfway, group.alpha);
            Frames(60);
            Assert.Equal(1f, group.alpha);
            // Only "in" completes; the cut-short "out" never raises its onComplete.
            Assert.Equal(new[] { "in" }, completed);
        }

        [Fact]
        public void LayoutGroupsPlaceTheirChildrenOneAfterAnother()
        {
            var row = Rect("Row", null, 300, 100);
            var horizontal = row.gameObject.AddComponent<MyHorizontalLayoutGroup>();
            horizontal.padding = new RectOffset(10, 10, 5, 5);
            horizontal.spacing = 5;
            horizontal.childControlWidth = horizontal.childControlHeight = horizontal.childForceExpandWidth = horizontal.childForceExpandHeight = false;
            // Tracing x: padding 10 plus half of 50 gives 35, then 65 + 30 = 95, then 130 + 35 =
            // 165. For y, -(5 + 20 / 2) = -15.
            var cells = new[] { 50, 60, 70 }.Select(w => Rect("Cell" + w, row, w, 20)).ToList();
            LayoutRebuilder.ForceRebuildLayoutImmediate(row);
            Assert.Equal(new[] { 35f, 95f, 165f }, cells.Select(c => c.anchoredPosition.x));
            Assert.All(cells, c => Assert.Equal(-15f, c.anchoredPosition.y));
            // With the group disabled, a rebuild leaves the children where they were, so the new
            // alignment has no effect.
            horizontal.childAlignment = TextAnchor.MiddleRight;
            horizontal.enabled = false;
            LayoutRebuilder.ForceRebuildLayoutImmediate(row);
            Assert.Equal(35f, cells[0].anchoredPosition.x);

            // Controlled and expanded: the free space is shared out; across, each child fills the column.
            var column = Rect("Column", null, 100, 200);
            column.gameObject.AddComponent<MyVerticalLayoutGroup>().spacing = 10;
            var items = new[] { 40, 60 }.Select(h =>
            {
                var item = Rect("Item" + h, column, 30, 30);
                item.gameObject.AddComponent<LayoutElement>().preferredHeight = h;
                return item;
            }).ToList();
            // One frame lets the layout rebuild without forcing it.
            Frames(1);
            // Free space is 200 - 40 - 60 - 10 = 90, shared as 45 each, giving heights 85 and 105.
            // Centres then sit at -85 / 2 = -42.5 and -(85 + 10 + 52.5) = -147.5.
            Assert.Equal(new[] { 85f, 105f }, items.Select(i => i.sizeDelta.y));
            Assert.Equal(new[] { -42.5f, -147.5f }, items.Select(i => i.anchoredPosition.y));
            Assert.All(items, i => Assert.Equal(100f, i.sizeDelta.x));
        }
    }
}
