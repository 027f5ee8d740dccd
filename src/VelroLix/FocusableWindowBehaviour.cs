/*
 * Window that a juggler can raise above its siblings, hit-test by rectangle and check for
 * visibility.
 */
using UnityEngine;

namespace VelroLix
{
    public class FocusableWindowBehaviour : MonoBehaviour, IFocusableWindow
    {
        [SerializeField]
        private RectTransform _windowTransform;
        [SerializeField]
        private GameObject _view;

        /// <summary>
        /// Moving the transform to the last sibling makes Unity UI draw it above the other
        /// siblings.
        /// </summary>
        public void Focus() => transform.SetAsLastSibling();
        public RectTransform GetWindowRect() => _windowTransform;
        /// <summary>
        /// Uses the view's own active flag, not whether its parents are active.
        /// </summary>
        public bool IsActive() => _view.activeSelf;
    }
}
