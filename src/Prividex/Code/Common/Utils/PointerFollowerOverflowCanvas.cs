/*
 * Moves a RectTransform to the mouse position every frame from a coroutine, and clamps it so that
 * the rect does not spill past the right screen edge or below the bottom edge. The amFollowing
 * flag stops a second loop from starting and records whether following should resume after the
 * object is disabled and enabled again. Start begins following only when followOnStart is set.
 */
using System.Collections;

using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    /// <summary>
    /// Simple script that sets the position of the Entity's rectTransform to the mouse position each frame.
    /// But with a catch in that the overflow/magnitude of overflow is checked
    /// </summary>
    internal class PointerFollowerOverflowCanvas : MonoBehaviour
    {
        #region Members

        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private bool followOnStart;

        #endregion

        #region Private
        
        private bool amFollowing;

        #endregion


        #region MonoBehaviour
        
        private void Start()
        {
            if (followOnStart)
            {
                StartFollowing();
            }
        }

        private void OnEnable()
        {
            // Disabling the object stopped the follow loop; it starts again if the follower was following.
            if (amFollowing)
            {
                // The flag is cleared first because StartFollowing does nothing while amFollowing
                // is true.
                amFollowing = false;
                StartFollowing();
            }
        }
        
        #endregion


        #region API

        public void StartFollowing()
        {
            if (!amFollowing)
            {
                amFollowing = true;
                // This clears any earlier loop before the new one starts, and it also stops every
                // other coroutine on this component.
                StopAllCoroutines();
                StartCoroutine(FollowMouse());
            }
        }

        public void StopFollowing()
        {
            if (amFollowing)
            {
                amFollowing = false;
                StopAllCoroutines();
            }
        }
        
        private IEnumerator FollowMouse()
        {
            while (true)
            {
                // Lossy scale turns the rect's local size into screen pixels, because the code
                // treats world position as screen pixels.
                Vector3 lossyScale = rectTransform.lossyScale;

                Vector3 newPosition = new Vector3
                {
                    x = Input.mousePosition.x,
                    y = Input.mousePosition.y,
                };

                Rect rect = rectTransform.rect;

                // Example: mouse (1800, 50), rect 200×100, scale 1, screen width 1920 gives
                // overflow x = 1800+200−1920 = 80 and y = −(50−100) = 50, so the rect moves to
                // (1720, 100).
                Vector2Int overflow = new Vector2Int
                {
                    x = (int)(newPosition.x + rect.width * lossyScale.x - Screen.width),
                    y = (int)-(newPosition.y - rect.height * lossyScale.y),
                };

                if (overflow.x > 0f)
                {
                    newPosition.x -= overflow.x;
                }

                if (overflow.y > 0f)
                {
                    newPosition.y += overflow.y;
                }

                rectTransform.position = newPosition;

                // Yielding null resumes the loop on the next frame, so the position updates once
                // per frame until the coroutine is stopped.
                yield return null;
            }
        }

        #endregion
    }
}
