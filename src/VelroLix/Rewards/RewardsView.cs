/*
 * Adjusts the rewards window for a read-only user: it hides the listed objects and moves the two
 * filter toggles to the read-only or standard x offsets set in the inspector.
 */
using VelroLix.CharacterInfo;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards {
	public class RewardsView : MonoBehaviour {

		[SerializeField] GameObject[] _readOnlyInactiveGameObjects;

		[SerializeField] private int _isLevelFitOnlyToggleReadOnlyXOffset;
		[SerializeField] private int _isLevelFitOnlyToggleStandardXOffset;
		[SerializeField] private int _isUnpassedOnlyToggleReadOnlyXOffset;
		[SerializeField] private int _isUnpassedOnlyToggleStandardXOffset;

		[SerializeField] private RectTransform _isUnpassedOnlyToggleRect;
		[SerializeField] private RectTransform _isLevelFitOnlyToggleRect;

		internal void SetModel(VelroLix.CharacterInfo.UserInfo userInfo)
		{
			for (int i = 0; i < _readOnlyInactiveGameObjects.Length; i++)
				_readOnlyInactiveGameObjects[i].SetActive(!userInfo.ReadOnly);

			changeToggleRectXOffset(_isUnpassedOnlyToggleRect, userInfo.ReadOnly ? _isUnpassedOnlyToggleReadOnlyXOffset : _isUnpassedOnlyToggleStandardXOffset);
			changeToggleRectXOffset(_isLevelFitOnlyToggleRect, userInfo.ReadOnly ? _isLevelFitOnlyToggleReadOnlyXOffset : _isLevelFitOnlyToggleStandardXOffset);
		}

		/// <summary>
		/// sizeDelta is saved and set back because writing the same x to both offsets collapses the
		/// width to zero.
		/// </summary>
		private static void changeToggleRectXOffset(RectTransform rect, int xOffset)
		{
			var size = rect.sizeDelta;
			rect.offsetMin = new Vector2(xOffset, rect.offsetMin.y);
			rect.offsetMax = new Vector2(xOffset, rect.offsetMax.y);
			rect.sizeDelta = size;
		}
	}

}
