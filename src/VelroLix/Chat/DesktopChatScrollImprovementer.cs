/*
 * Moves the left edge of a chat rect and of a horizontal group as this component's object is
 * enabled or disabled. While active the offsets are 11 and 10, and while inactive they are 6 and
 * 5. Only the x of offsetMin changes and y is kept.
 */
namespace VelroLix.Chat
{
	using UnityEngine;

	public class DesktopChatScrollImprovementer : MonoBehaviour
	{
		[SerializeField] private RectTransform rectToMove;
		[SerializeField] private RectTransform hGroupToMove;

		private void Start()
		{
			rectToMove.offsetMin = new Vector2(gameObject.activeSelf ? 11 : 6, rectToMove.offsetMin.y);
			hGroupToMove.offsetMin = new Vector2(gameObject.activeSelf ? 10 : 5, hGroupToMove.offsetMin.y);
		}

		private void OnEnable()
		{
			rectToMove.offsetMin = new Vector2(11, rectToMove.offsetMin.y);
			hGroupToMove.offsetMin = new Vector2(10, hGroupToMove.offsetMin.y);
		}

		private void OnDisable()
		{
			rectToMove.offsetMin = new Vector2(6, rectToMove.offsetMin.y);
			hGroupToMove.offsetMin = new Vector2(5, hGroupToMove.offsetMin.y);
		}
	}
}
