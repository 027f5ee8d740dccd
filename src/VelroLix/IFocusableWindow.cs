using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// A window WindowsJuggler raises: brought to the top, with its rectangle for clicks and its shown state.
    /// </summary>
    public interface IFocusableWindow
    {
        void Focus();
        RectTransform GetWindowRect();
        bool IsActive();
    }
}
