/*
 * Shows a looping animated icon by putting the controller at the requested index into the animator
 * and turning on the renderer and animator. An index with no controller, or a call to Hide, turns
 * both off and clears the controller.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Interactions
{
    internal class LocationsActionIndicator : MonoBehaviour
    {
        [SerializeField] private Renderer renderer;
        [SerializeField] private Animator animator;
        [SerializeField] private RuntimeAnimatorController[] animatorControllersByIndex;

        /// <summary>
        /// Starts at 0, so Show(0) does nothing until Hide has set this to -1.
        /// LocationsInteractions calls Hide in its Awake, which does that.
        /// </summary>
        private int runningIconId;

        internal void Show(int iconId)
        {
            if (iconId != runningIconId)
            {
                if (animatorControllersByIndex.Length > iconId && animatorControllersByIndex[iconId] != null)
                {
                    runningIconId = iconId;
                    renderer.enabled = true;
                    animator.enabled = true;
                    animator.runtimeAnimatorController = animatorControllersByIndex[iconId];
                } else
                {
                    Hide();
                }
            }
        }

        internal void Hide()
        {
            if (runningIconId != -1)
            {
                runningIconId = -1;
                animator.runtimeAnimatorController = null;
                animator.enabled = false;
                renderer.enabled = false;
            }
        }
    }
}
