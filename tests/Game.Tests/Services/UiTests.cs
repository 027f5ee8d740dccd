/*
 * Tests the UI manager, the global preloader and the dialog services through the overlay container
 * of a loaded ServicesTest scene. Windows are identified by the clone names under the overlay, and
 * clicks go through Command with scene paths. The checks cover how windows stack above their
 * shades, how they close from the top and on game-state changes, the blocker's counted show and
 * hide, and how each dialog's buttons reach its callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.UI.ComingSoon;
using Prividex.Code.Common.Interfaces.UI.ErrorDisplay;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Modules.UI.Management;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.YesNoWindow;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;
using IGlobalPreloader = Prividex.Code.Common.Interfaces.UI.IGlobalPreloader;

namespace Game.Tests.Services
{
    public class UiTests : ServicesTest
    {
        private const string Overlay = "UI/overlayContainer/";

        /// <summary>
        /// Names of the overlay's children in hierarchy order, so the tests can check how windows
        /// and shades are stacked.
        /// </summary>
        private static string[] OverlayChildren() =>
            EngineLoop.FindPath("UI/overlayContainer").transform.Cast<Transform>().Select(t => t.name).ToArray();

        private static string Text(string path) => EngineLoop.FindPath(Overlay + path).GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void WindowsOpenOverTheirShadesCloseFromTheTopAndOnAStateChange()
        {
            var ui = Ask<UiManager>();
            var yesNoPrefab = EngineLoop.FindPath("Prefabs/YesNoWindow").GetComponent<YesNoWindowBindings>();
            ui.OpenArbitraryUi(Uis.ErrorDisplay);
            ui.OpenUiByPrefab(yesNoPrefab);
            // Every window opens above a shade of its own, so two windows give four children.
            Assert.Equal(new[] { "Shade(Clone)", "ErrorDisplay(Clone)", "Shade(Clone)", "YesNoWindow(Clone)" }, OverlayChildren());

            // Clicking the topmost shade closes only the window above it.
            Command("click " + Overlay + "Shade(Clone)");
            Assert.Equal(new[] { "Shade(Clone)", "ErrorDisplay(Clone)" }, OverlayChildren());

            ui.OpenUiByPrefab(yesNoPrefab);
            ui.CloseCurrentUiInstance();
            Assert.False(ui.IsUiTypeOpen(Uis.YesNoWindow));
            // A change from Character to Location leaves the error display open. The change to
            // Battle below closes everything.
            ui.RespondToGameStateChange(GameStates.Character, GameStates.Location);
            Assert.True(ui.IsUiTypeOpen(Uis.ErrorDisplay));
            ui.RespondToGameStateChange(GameStates.Location, GameStates.Battle);
            // One frame passes before the children are checked, so removals that take effect at
            // the end of a frame are counted.
            Frames(1);
            Assert.False(ui.IsAnyUiOpen());
            Assert.Empty(OverlayChildren());
        }

        [Fact]
        public void LoadsShowTheBlockerUntilTheLastOneEnds()
        {
            var preloader = Ask<IGlobalPreloader>();
            // Both preloader interfaces resolve to the same object.
            Assert.Same(preloader, Ask<Prividex.Code.Common.Abstractions.UI.IGlobalPreloader>());
            var blocker = EngineLoop.FindPath("UiBlocker/blockerCanvasGroup").GetComponent<CanvasGroup>();
            Assert.False(blocker.gameObject.activeSelf);

            // Two LoadBegin calls need two LoadEnd calls. The blocker stays active after the first
            // LoadEnd.
            preloader.LoadBegin();
            preloader.LoadBegin();
            Frames(60);
            Assert.True(blocker.gameObject.activeSelf && blocker.blocksRaycasts && blocker.alpha == 1);
            preloader.LoadEnd();
            Frames(60);
            Assert.True(blocker.gameObject.activeSelf);
            preloader.LoadEnd();
            // After the last LoadEnd, raycasts stop being blocked at once, while the object is
            // only deactivated after further frames.
            Assert.False(blocker.blocksRaycasts);
            Frames(60);
            Assert.False(blocker.gameObject.activeSelf);
        }

        [Fact]
        public void DialogsShowTheirTextsAndAnswerTheirButtons()
        {
            var heard = new List<string>();
            Ask<IMessageDisplay>().ShowMessage("<p>Hello</p>", () => heard.Add("message closed"));
            // The message's paragraph markup is shown as the text followed by <br>.
            Assert.Equal("Hello<br>", Text("MessageDisplay(Clone)/messageTextField"));
            Command("click " + Overlay + "MessageDisplay(Clone)/buttonLabel");

            Ask<IErrorDisplay>().ShowError("Broken", "Retry", () => heard.Add("error closed"));
            Assert.Equal("Retry", Text("ErrorDisplay(Clone)/buttonLabel"));
            Command("click " + Overlay + "ErrorDisplay(Clone)/buttonLabel");

            Ask<IComingSoonManager>().ShowComingSoonText(() => heard.Add("coming soon closed"));
            // Coming soon reuses the ErrorDisplay window with the text "Coming soon!".
            Assert.Equal("Coming soon!", Text("ErrorDisplay(Clone)/messageTextField"));
            Command("click " + Overlay + "ErrorDisplay(Clone)/buttonLabel");

            var yesNo = Ask<IYesNoWindow>();
            yesNo.Show("Sure?", "Yes", "No", () => heard.Add("yes"), () => heard.Add("no"));
            Assert.Equal("Sure?", Text("YesNoWindow(Clone)/messageTextField"));
            Command("click " + Overlay + "YesNoWindow(Clone)/yesButton");
            yesNo.Show("Sure?", "Yes", "No", () => heard.Add("yes"), () => heard.Add("no"));
            // Clicking the shade behind the yes/no window counts as "No".
            Command("click " + Overlay + "Shade(Clone)");

            Assert.Equal(new[] { "message closed", "error closed", "coming soon closed", "yes", "no" }, heard);
            Assert.Empty(OverlayChildren());
        }
    }
}
