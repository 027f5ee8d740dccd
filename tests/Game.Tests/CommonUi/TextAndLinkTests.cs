/*
 * Exercises two text components against faked services: a localized-string setter that hands its
 * provider's answer to a string event, and link handling on a TextMeshPro label. Only web links
 * are opened when clicked, and hovering changes the cursor through the mouse-cursor controller.
 * Each test builds its objects through SceneBuilder and the UiTest helpers, drives frames or
 * commands, and then checks what the fakes and listeners captured.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Utils;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using MyUpdateRegistry = com.rensavik.Unity.MyUpdate.MyUpdateRegistry;

namespace Game.Tests.CommonUi
{
    public class TextAndLinkTests : UiTest
    {
        [Fact]
        public void LocalizedStringSetterHandsTheProvidersStringToItsEventAtAwakeAndAFrameAfterStart()
        {
            // The fake answers "Hello " plus its first argument, so the key "greeting" becomes
            // "Hello greeting".
            Registry(Fake<IRawLocalizationDataProvider>.Of(("GetLocalizedString", a => "Hello " + a[0])));
            var label = Rect("Label").gameObject.AddComponent<TextMeshProUGUI>();
            var onString = new UnityEvent<string>();
            // A null string shows as "(missing)", which makes the second, Start-time delivery
            // visible on the label.
            onString.AddListener(s => label.text = s ?? "(missing)");
            // Modes is a non-public nested enum, so its values are reached by reflection and
            // Enum.Parse.
            var modes = typeof(LocalizedStringSetter).GetNestedType("Modes", BindingFlags.NonPublic);
            SceneBuilder.Add<LocalizedStringSetter>("Setter", ("localizationKey", "greeting"), ("onLocalizedString", onString),
                ("onAwake", Enum.Parse(modes, "RunOrThrow")), ("onStart", Enum.Parse(modes, "SkipFrameAndRunOrNull")));
            Assert.Equal("Hello greeting", label.text);
            // The Start delivery comes one frame later and carries null, replacing the awake text
            // with "(missing)".
            RunUntil(() => label.text == "(missing)", 1);
        }

        [Fact]
        public void ClickedHttpLinkOpensAndALinkUnderThePointerShowsThePointerCursor()
        {
            var cursors = new List<MouseCursors>();
            // Each cursor change is recorded with its argument, so the final assertion sees the
            // calls and their order.
            var registry = Registry(Fake<IMouseCursorController>.Of(("SetRegularCursorTo", a => { cursors.Add((MouseCursors)a[0]); return null; })));
            SceneBuilder.Add<MyUpdateRegistry>("MyUpdate", ("convergence", registry), ("doAfterAwake", new UnityEvent()));
            var text = Rect("Text", null, 600).gameObject.AddComponent<TextMeshProUGUI>();
            text.text = "See the <link=\"https://127.0.0.1/rules\">rules</link> or <link=\"item:7\">this item</link>.";
            text.gameObject.AddComponent<TextMeshProLinkOpener>();
            text.gameObject.AddComponent<TextMeshProLinkCursorChanger>();
            // Cleared so that only opens made by this test are counted.
            Application.OpenedUrls.Clear();
            Frames(1);

            // The item link is clicked first and must open nothing; only the web link ends up in
            // OpenedUrls.
            Command("click Text item:7");
            Command("click Text https://127.0.0.1/rules");
            Assert.Equal(new[] { "https://127.0.0.1/rules" }, Application.OpenedUrls);
            Command("hover Text");
            // Across both clicks and the hover, exactly these two cursor calls are made, in this
            // order.
            Assert.Equal(new[] { MouseCursors.Pointer, MouseCursors.Unset }, cursors);
        }
    }
}
