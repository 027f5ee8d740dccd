/*
 * Boots the game's helper scene with BootGame and checks input handling: pointer events reaching
 * dispatcher listeners, the mouse cursor controller with its super cursor, and Escape closing the
 * top UI. Components are created with SceneBuilder.Add, which takes serialized field values by
 * name, after BootGame so they do not land in the Preloader scene. Input arrives either as console
 * key commands through EngineLoop or straight at an object through ExecuteEvents.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.MouseCursor;
using Prividex.Code.Modules.MyInput;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Helpers
{
    public class InputTests : GameTest
    {
        /// <summary>
        /// Returns a UnityEvent that appends the entry to the log, so a test can compare the order
        /// of callbacks.
        /// </summary>
        private static UnityEvent Logged(List<string> log, string entry)
        {
            var evt = new UnityEvent();
            evt.AddListener(() => log.Add(entry));
            return evt;
        }

        /// <summary>
        /// Sends the event straight to the target on the current EventSystem; fullyExited marks an
        /// exit that has left the object entirely.
        /// </summary>
        private static void Send<T>(GameObject target, ExecuteEvents.EventFunction<T> evt, bool fullyExited = false) where T : IEventSystemHandler
            => ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current) { fullyExited = fullyExited }, evt);

        [Fact]
        public void PointerEventsReachTheirListeners()
        {
            var registry = BootGame();
            var log = new List<string>();
            SceneBuilder.Add<PointerEventsDispatcherWorld>("World", ("convergence", registry),
                ("onAwake", new UnityEvent<PointerEventsDispatcherWorld>()), ("onDown", Logged(log, "down")), ("onUp", Logged(log, "up")),
                ("onClickOrTap", Logged(log, "tap")), ("onLongPress", Logged(log, "long")));
            Frames(1);
            // The key goes through EngineLoop.Command without Command's wait, so the two frames
            // carry the press and release; the result is down, up and tap in that order, with no
            // long press.
            EngineLoop.Command("key Mouse0");
            Frames(2);
            Assert.Equal(new[] { "down", "up", "tap" }, log);

            log.Clear();
            var ui = SceneBuilder.Add<PointerEventsDispatcher>("Ui", ("onEnter", Logged(log, "enter")), ("onExit", Logged(log, "exit")),
                ("onLongPress", Logged(log, "long")));
            Send(ui.gameObject, ExecuteEvents.pointerEnterHandler);
            Send(ui.gameObject, ExecuteEvents.pointerDownHandler);
            // A press held 10 frames (0.2 s) and released gives no long press, while the second
            // press held 30 frames (0.6 s) before the exit logs one.
            Frames(10);
            Send(ui.gameObject, ExecuteEvents.pointerUpHandler);
            Frames(30);
            Send(ui.gameObject, ExecuteEvents.pointerDownHandler);
            Frames(30);
            Send(ui.gameObject, ExecuteEvents.pointerExitHandler);
            Assert.Equal(new[] { "enter", "long", "exit" }, log);
        }

        [Fact]
        public void CursorChangesOnRequestAndTheSuperCursorWins()
        {
            var registry = BootGame();
            var button = SceneBuilder.Add<PointerMouseCursorBehaviour>("Link", ("convergence", registry));
            Frames(1);
            Send(button.gameObject, ExecuteEvents.pointerEnterHandler);
            Assert.Equal("pointer", Cursor.texture.name);
            // Entering the link shows the pointer texture with its hotspot at (13, 5).
            Assert.Equal(new Vector2(13, 5), Cursor.hotspot);

            var controller = registry.Ask<IMouseCursorController>();
            Assert.True(controller.SetSuperCursorTo(MouseCursors.TargetingBox));
            // While a super cursor is set, a second non-default one is refused.
            Assert.False(controller.SetSuperCursorTo(MouseCursors.TextBlack));
            Send(button.gameObject, ExecuteEvents.pointerExitHandler, fullyExited: true);
            // After a full exit the targeting super cursor stays; setting Default clears it and
            // leaves no texture.
            Assert.Equal("targeting", Cursor.texture.name);
            controller.SetSuperCursorTo(MouseCursors.Default);
            Assert.Null(Cursor.texture);
        }

        [Fact]
        public void BackButtonClosesTheTopWindow()
        {
            var open = true;
            // IsAnyUiOpen answers from the local open flag, so the test can close the UI between
            // the two keys.
            var uiManager = Fake<IUiManager>.Of(out var calls, ("IsAnyUiOpen", _ => open));
            BootGame(uiManager);
            EngineLoop.Command("key Escape");
            Frames(1);
            open = false;
            EngineLoop.Command("key Escape");
            Frames(1);
            // Only the first Escape, sent while a UI is open, calls CloseCurrentUiInstance.
            Assert.Single(calls.Calls, "CloseCurrentUiInstance");
        }
    }
}
