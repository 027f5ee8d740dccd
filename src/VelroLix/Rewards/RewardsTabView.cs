/*
 * Lays out one rewards tab as a vertical stack of top medals, separator line and all medals, and
 * switches the tab button sprite when the model's current tab changes. SetModel stores the counts,
 * subscribes to tab changes and recomputes the stack heights; button clicks are forwarded through
 * OnTabButtonClick.
 */
using System;
using TMPro;
using VelroLix.Common.UI.OptimizedList;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards {
	internal class RewardsTabView : MonoBehaviour {

		public event Action OnTabButtonClick;

		[SerializeField] private RewardTab _tab;

		[SerializeField] private Button _tabButton;
		[SerializeField] private Transform _buttonTransform;
		[SerializeField] private Image _buttonImage;
		[SerializeField] private Sprite _activeImage;
		[SerializeField] private Sprite _passiveImage;

		[SerializeField] private RectTransform _topMedalsParent;
		[SerializeField] private RectTransform _separatorLine;
		[SerializeField] private RectTransform _allMedalsParent;

		[SerializeField] private RectTransform _allParent;

		[SerializeField] private OptimizedList _topOptimizedList;
		[SerializeField] private OptimizedList _bottomOptimizedList;

		RewardsModel _model;
		int _allMedalsCount;
		int _topMedalsCount;

		private const float _separatorPadding = 16f;
		private const float _separatorLineHeight = 1f;


		internal void SetModel(int allMedalsCount, int topMedalsCount, RewardsShopModel rewardsShopModel, RewardsModel model)
		{
			// The handler is removed from the model stored earlier before the incoming one is used.
			if (_model != null)
			{
				_model.OnTabChanged -= onTabChanged;
			}

			_allMedalsCount = allMedalsCount;
			_topMedalsCount = topMedalsCount;
			_model = model;

			onTabActiveChange(model.CurrentTab == _tab);

			model.OnTabChanged += onTabChanged;

			updateTransforms();
		}

		private void onTabChanged(RewardTab tab)
		{
			onTabActiveChange(tab == _tab);
		}

		private void onTabActiveChange(bool isActive)
		{
			_buttonImage.sprite = isActive ? _activeImage : _passiveImage;
		}

		private void OnEnable()
		{
			// Listeners are cleared first so re-enabling does not add onClick twice.
			_tabButton.onClick.RemoveAllListeners();
			_tabButton.onClick.AddListener(onClick);
		}

		private void onClick()
		{
			OnTabButtonClick?.Invoke();
		}

		private void OnDisable()
		{
			_tabButton.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Offsets grow downward from zero. Example on the temporary tab with a top height of 169:
		/// the separator sits at -185, the bottom list content and medals start at -202, and the
		/// whole parent is 202 plus the bottom height.
		/// </summary>
		private void updateTransforms()
		{
			float currentOffset = 0;

			// The top section and separator are shown only on the temporary tab when it has at
			// least one opened medal.
			bool isTop = _tab == RewardTab.TemporaryMedalsAndAchievements && _topMedalsCount > 0;

			_topMedalsParent.gameObject.SetActive(isTop);
			_separatorLine.gameObject.SetActive(isTop);

			if (isTop)
			{
				float topSize = getSizeOfParent(_topMedalsParent, _topMedalsCount);
				_topMedalsParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, topSize);
				currentOffset += topSize;
				currentOffset += _separatorPadding;

				_separatorLine.offsetMin = new Vector2(_separatorLine.offsetMin.x, currentOffset * -1);
				_separatorLine.offsetMax = new Vector2(_separatorLine.offsetMax.x, currentOffset * -1);
				_separatorLine.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _separatorLineHeight);

				currentOffset += _separatorLineHeight;
				currentOffset += _separatorPadding;

				_bottomOptimizedList.ContentYOffset = -currentOffset;
			}
			else
			{
				_bottomOptimizedList.ContentYOffset = 0;
			}

			float allSize = getSizeOfParent(_allMedalsParent, _allMedalsCount);
			_allMedalsParent.offsetMin = new Vector2(_allMedalsParent.offsetMin.x, currentOffset * -1);
			_allMedalsParent.offsetMax = new Vector2(_allMedalsParent.offsetMax.x, currentOffset * -1);
			_allMedalsParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, allSize);
			currentOffset += allSize;

			_allParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentOffset);
		}

		/// <summary>
		/// Counts the columns that fit in the parent's width and returns the height of the needed
		/// rows. Example: width 170 gives floor 2 with a remainder of 56, which reaches 55 and adds
		/// a third column; 7 medals then need 3 rows, so the height is 3*55 + 2*2 = 169.
		/// </summary>
		internal static float getSizeOfParent(RectTransform parent, int medalsCount)
		{
			var width = parent.rect.width;
			int n = Mathf.FloorToInt(width / 57f);
			var delta = width % 57f;
			if (delta >= 55f) n++;
			// A width under 55 is treated as one column so the division gives a valid row
			// count.
			n = Mathf.Max(n, 1);
			var k = Mathf.CeilToInt((float)medalsCount / n);
			var height = k * 55 + (k - 1) * 2;
			return height;
		}
	}

}
