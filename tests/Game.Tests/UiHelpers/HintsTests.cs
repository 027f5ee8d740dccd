/*
 * Tests the simple hint through its invokers after the program has started. Pointer enter and exit
 * events, or the touch-hint calls, toggle the shared SimpleHint/hint object, and 20 frames are
 * allowed for it to show or hide.
 */
using Game.Tests.Login;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.SimpleHint;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.UiHelpers
{
    public class HintsTests : LoginTest
    {
        private static GameObject Hint => EngineLoop.FindPath("SimpleHint/hint");

        /// <summary>
        /// Null while the hint is hidden, otherwise the text the hint shows.
        /// </summary>
        private static string Shown => Hint.activeInHierarchy ? Hint.transform.Find("textField").GetComponent<TextMeshProUGUI>().text : null;

        private static void Pointer(GameObject on, bool enter)
        {
            var data = new PointerEventData(EventSystem.current);
            if (enter) ExecuteEvents.Execute(on, data, ExecuteEvents.pointerEnterHandler);
            else ExecuteEvents.Execute(on, data, ExecuteEvents.pointerExitHandler);
            Frames(20);
        }

        [Fact]
        public void AnElementsHintShowsItsTextWhileThePointerIsOverIt()
        {
            StartProgram();
            var bag = SceneBuilder.Add<SimpleHintInvoker>("Bag", ("richText", "A <b>bag</b>"));
            // A blank text shows no hint at all.
            var empty = SceneBuilder.Add<SimpleHintInvoker>("Empty", ("richText", " "));
            Frames(1);
            Assert.Null(Shown);

            Pointer(bag.gameObject, enter: true);
            Assert.Equal("A <b>bag</b>", Shown);
            Assert.Equal(1f, Hint.GetComponent<CanvasGroup>().alpha);
            // Changing the text while the hint shows updates it at once.
            bag.Text = "Two bags";
            Assert.Equal("Two bags", Shown);
            Pointer(bag.gameObject, enter: false);
            Assert.Null(Shown);

            Pointer(empty.gameObject, enter: true);
            Assert.Null(Shown);
        }

        [Fact]
        public void ATouchHintShowsUntilHiddenOrAWindowOpens()
        {
            StartProgram();
            // Typed as the touch-hint interface so that its show and hide calls can be made
            // directly.
            ITouchHintInvokerSlave bag = SceneBuilder.Add<SimpleHintInvoker>("Bag", ("richText", "A bag"));
            Frames(1);

            bag.ShowTouchHint();
            Frames(20);
            Assert.Equal("A bag", Shown);
            bag.HideTouchHint();
            Frames(20);
            Assert.Null(Shown);

            bag.ShowTouchHint();
            // Opening a window hides a touch hint that is showing.
            Ask<IUiManager>().OpenArbitraryUi(Uis.Settings);
            Frames(20);
            Assert.Null(Shown);
        }
    }
}
