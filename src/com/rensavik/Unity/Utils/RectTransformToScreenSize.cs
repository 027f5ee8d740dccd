/*
 * Keeps a RectTransform sized to the screen's pixel dimensions. Start registers MyUpdate with the
 * update registry obtained from Convergence, and OnDestroy unregisters the same method. Between
 * them, MyUpdate reads the current screen size, compares it with the last size applied, and
 * resizes both axes only when the size changed.
 */
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Utils
{
    internal class RectTransformToScreenSize : ConvergedMonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;

        /// <summary>
        /// Starts at (0,0), so the first MyUpdate call with a nonzero screen size always applies a
        /// size.
        /// </summary>
        private Vector2Int lastScreenSize;
        private Vector2Int currentScreenSize;

        //--------------------------------------------------------------------------------------------------------------
        // Unity monobehaviour functions:

        private void Start()
        {
            Convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
        }

        //--------------------------------------------------------------------------------------------------------------
        // Custom Update:

        private void MyUpdate()
        {
            currentScreenSize.x = Screen.width;
            currentScreenSize.y = Screen.height;

            if (currentScreenSize != lastScreenSize)
            {
                lastScreenSize.x = currentScreenSize.x;
                lastScreenSize.y = currentScreenSize.y;

                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, currentScreenSize.x);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentScreenSize.y);
            }
        }

        //--------------------------------------------------------------------------------------------------------------
        // Cleanup:

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            // The null-conditional calls let cleanup go ahead when either Convergence or the
            // registry is null.
            Convergence?.Ask<IMyUpdateRegistry>()?.UnregisterUpdateFunction(MyUpdate);
        }
    }
}
