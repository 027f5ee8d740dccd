/*
 * On each fast update, sets _target's anchored y to one of two configured values depending on
 * whether _container holds more than one row. One child is left out of the count; with 4 slots per
 * row, 5 children count as 4 and use _oneRowY, while 6 children count as 5 and use
 * _moreThanOneRowY.
 */
using UnityEngine;

namespace VelroLix
{
	public class StarjevshikScrollrectPositionCorrector : FastUpdatableMonoBehaviour
	{
		[SerializeField]
		private RectTransform _container;

		[SerializeField]
		private RectTransform _target;

		[SerializeField]
		private int _oneRowY;

		[SerializeField]
		private int _moreThanOneRowY;

		[SerializeField]
		private int _slotsPerRow = 4;

		protected override void FastUpdate()
		{
			Vector2 anchoredPosition = _target.anchoredPosition;
			if (_container.childCount - 1 > _slotsPerRow)
				anchoredPosition.y = _moreThanOneRowY;
			else
				anchoredPosition.y = _oneRowY;
			_target.anchoredPosition = anchoredPosition;
		}
	}
}
