/*
 * Drives a MouseDragging handle with real pointer-down and pointer-up events while the mouse
 * position is moved between frames. The window must follow the pointer's movement since the press
 * and stay put after the release.
 */
using Prividex.Code.Modules.UI.Dragging;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.UiHelpers
{
    public class DraggingTests : EngineTest
    {
        private static void Mouse(float x, float y)
        {
            // Sets Input.mousePosition through reflection, then runs a frame so the drag's
            // per-frame code reads the new position.
            typeof(Input).GetProperty("mousePosition").SetValue(null, new Vector3(x, y, 0));
            Frames(1);
        }

        [Fact]
        public void TheWindowFollowsThePointerFromPressToRelease()
        {
            var window = new GameObject("Window");
            window.transform.localPosition = new Vector3(10, 20, 0);
            var handle = SceneBuilder.Add<MouseDragging>("Header", window.transform, ("whatToDrag", window)).gameObject;
            var data = new PointerEventData(EventSystem.current);

            Mouse(100, 100);
            ExecuteEvents.Execute(handle, data, ExecuteEvents.pointerDownHandler);
            Mouse(130, 90);
            Mouse(150, 95);
            // The press was at (100,100) and the pointer is now at (150,95), a move of (50,-5).
            // Added to the start (10,20), that gives (60,15), and the stop at (130,90) in between
            // makes no difference.
            Assert.Equal(new Vector3(60, 15, 0), window.transform.localPosition);
            ExecuteEvents.Execute(handle, data, ExecuteEvents.pointerUpHandler);
            Mouse(300, 300);
            // After pointer-up, later mouse moves leave the window where it was.
            Assert.Equal(new Vector3(60, 15, 0), window.transform.localPosition);
        }
    }
}
