/*
 * Shifts a player-list rect and a button as this component's object is enabled or disabled. While
 * active the rect's left offset is 0 and the button sits at x −15, and while inactive they are 5
 * and −10. The y values are kept.
 */
namespace VelroLix.Chat
{
	using UnityEngine;

	public class DesktopPlayerListScrollImprovementer : MonoBehaviour
	{
		[SerializeField] private RectTransform rectToMove;
		[SerializeField] private RectTransform buttonToMove;

		private void Start()
		{
			rectToMove.offsetMin = new Vector2(gameObject.activeSelf ? 0 : 5, rectToMove.offsetMin.y);
			buttonToMove.anchoredPosition = new Vector2(gameObject.activeSelf ? -15f : -10, buttonToMove.anchoredPosition.y);
		}

		private void OnEnable()
		{
			rectToMove.offsetMin = new Vector2(0f, rectToMove.offsetMin.y);
			buttonToMove.anchoredPosition = new Vector2(-15f, buttonToMove.anchoredPosition.y);
		}

		private void OnDisable()
		{
			rectToMove.offsetMin = new Vector2(5f, rectToMove.offsetMin.y);
			buttonToMove.anchoredPosition = new Vector2(-10f, buttonToMove.anchoredPosition.y);
		}
	}
}
