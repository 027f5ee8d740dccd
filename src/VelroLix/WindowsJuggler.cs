/*
 * Keeps a set of UI windows in focus order and brings one to the front when it is clicked or asked
 * for. A click counts only if the mouse goes down and up over the same window. Focused windows
 * move to the head of the list, and hit tests scan from the head, so overlapping clicks hit the
 * most recently focused window.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VelroLix
{
    [System.Serializable]
    public class FocusableWindowInterfaceContainer : IUnifiedContainer<IFocusableWindow>
    {}

    public class WindowsJuggler : FastUpdatableMonoBehaviour
    {
        [SerializeField]
        private List<FocusableWindowInterfaceContainer> _windows;
        private FocusableWindowInterfaceContainer _mouseDowned = null;
        private FocusableWindowInterfaceContainer _windowToFocus = null;

        /// <summary>
        /// The request is applied on the next FastUpdate. The window must be in the list, or First
        /// throws.
        /// </summary>
        public void SetFocused(IFocusableWindow window) =>
            _windowToFocus = _windows.Where(w => w.Interface == window).First();

        protected override void FastUpdate()
        {
            if (Input.GetMouseButtonDown(0))
                _mouseDowned = getCurrentlyUnderTheMouse();

            FocusableWindowInterfaceContainer leftMouseUpTarget = null;
            if (Input.GetMouseButtonUp(0) && _mouseDowned != null)
            {
                var currentlyUnder = getCurrentlyUnderTheMouse();
                
                if (_mouseDowned == currentlyUnder)
                {
                    _mouseDowned = null;
                    leftMouseUpTarget = currentlyUnder;
                }
            }

            // An explicit request wins over a click in the same frame; the click is then dropped.
            if (_windowToFocus != null)
            {
                setFocused(_windowToFocus);
                _windowToFocus = null;
            }
            else if (leftMouseUpTarget != null)
                setFocused(leftMouseUpTarget);

        }
        
        private void setFocused(FocusableWindowInterfaceContainer clicked)
        {
            // Moving the container to index 0 gives it first chance in later hit tests.
            _windows.Remove(clicked);
            _windows.Insert(0, clicked);
            clicked.Interface.Focus();
        }

        private FocusableWindowInterfaceContainer getCurrentlyUnderTheMouse()
        {
            for (int i = 0; i < _windows.Count; i++)    
                if (_windows[i].Interface.IsActive() && RectTransformUtility.RectangleContainsScreenPoint(_windows[i].Interface.GetWindowRect(), Input.mousePosition, Camera.main))
                    return _windows[i];

            return null;
        }
    }
}
