/*
 * Moves a UI rect to the mouse each frame, clamping the cursor so the rect plus offset stays on
 * screen, then converting to world space.
 */
using UnityEngine;
using UniRx;
using DG.Tweening;

namespace VelroLix
{
public class CursorFollowerBehaviourView : MonoBehaviour
    {
        [SerializeField] private Vector2 _offset;

        [SerializeField] private RectTransform _rectTransformFollowing;
        [SerializeField] private RectTransform _parentTransform;

        private void Update()
        {
            // With a 1920 wide screen, a 200 wide rect and offset.x 10, x is clamped to at most
            // 1710, so after the offset the rect ends at 1920.
            var mousPos = new Vector2(Mathf.Clamp(Input.mousePosition.x, 0, Screen.width - _rectTransformFollowing.rect.width - _offset.x),
                Screen.height - Mathf.Clamp(Screen.height - Input.mousePosition.y, 0, Screen.height - _rectTransformFollowing.rect.height + _offset.y));

            // A z of 10 places the point that far in front of the main camera.
            var newPosition = Camera.main.ScreenToWorldPoint(new Vector3(mousPos.x + _offset.x, mousPos.y + _offset.y, 10));
            _rectTransformFollowing.position = newPosition;
        }
    }
}
