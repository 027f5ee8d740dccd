/*
 * Shows one level row of a bonus set, with a choose button and an opener button that expands or
 * collapses the level's sub-sets. Expanding fills a pool, created on first use, with one
 * BonusSubSetCompound per sub-set of Model and gives each row this level's OnSubSetClicked
 * callback; collapsing shows no rows. UpdateView collapses an open list before it takes a new
 * model. The choose button raises OnSubLevelClicked with this row.
 */
using System;
using ZenbeRix.Common.Universal;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets
{
	public class BonusSubLevelCompound : MonoBehaviour
	{
		//*************************************************************************************************
		// EVENTS
		//*************************************************************************************************
		public Action<BonusSubLevelCompound> OnSubLevelClicked;
		
		/// <summary>
		/// This callback is handed to every sub-set row each time the list opens, so it must be set
		/// before opening to reach those rows.
		/// </summary>
		public Action<BonusSubSetCompound> OnSubSetClicked;


		//*************************************************************************************************
		// INSPECTOR
		//*************************************************************************************************
		[SerializeField] private Button _chooseButton;

		//***[OPEN LIST BUTTON]***
		[SerializeField] private Button _listOpenerButton;

		/// <summary>
		/// Shown on the opener button while the list is open; _closeImg is shown while it is
		/// closed.
		/// </summary>
		[SerializeField] private Sprite _openImg;

		[SerializeField] private Sprite _closeImg;

		//***[TITLE]***
		[SerializeField] private TextMeshProUGUI _label;

		//***[ITEM DESCRIPTION]***
		[SerializeField] private Transform _subGroup;

		[SerializeField] private BonusSubSetCompound _subItemPrototype;
		
		//*************************************************************************************************
		// FIELDS
		//*************************************************************************************************
		public BonusSetsXmlStructures.BonusSubLevelInfo Model { get; private set; }
		private bool _isOpened;
		
		/// <summary>
		/// Created on the first toggle, with _subItemPrototype as the template and _subGroup as the
		/// parent.
		/// </summary>
		private LocalPool<BonusSubSetCompound> _pool;

		//*************************************************************************************************
		// BEHAVIOURS
		//*************************************************************************************************
		public void Start()
		{
			_chooseButton.onClick.AddListener(OnChooseSetButtonClicked);
			_listOpenerButton.onClick.AddListener(OnListOpenerButtonClicked);
		}
		
		//*************************************************************************************************
		// PUBLIC FUNCTIONS
		//*************************************************************************************************
		public void UpdateView(BonusSetsXmlStructures.BonusSubLevelInfo model)
		{
			// This is a reference check. The same instance does nothing, while a newly parsed
			// model holding equal data still refreshes the row.
			if (Model == model) return;

			CloseAllItems();
			Model = model;
			// An open list is collapsed first, so no rows shown for an earlier model stay visible.
			_isOpened = false;

			_label.text = $"Level {model.Id}";
		}

		public void CloseAllItems()
		{ 
			// Only an open list is toggled, so a closed list and its opener sprite are left
			// unchanged.
			if (_isOpened == false) return;
			OnListOpenerButtonClicked();
		}
		
		//*************************************************************************************************
		// PRIVATE FUNCTIONS
		//*************************************************************************************************
		private void OnChooseSetButtonClicked()
		{
			OnSubLevelClicked?.Invoke(this);
		}

		

		//*************************************************************************************************
		// PRIVATE FUNCTIONS - LISTENERS
		//*************************************************************************************************
		// ITEM LIST
		public void OnListOpenerButtonClicked()
		{
			// Example: a closed level with three sub-sets opens on a click and shows three rows;
			// the next click sets the count to zero.
			_isOpened = !_isOpened;
			
			// ReSharper disable once Unity.InefficientPropertyAccess
			_listOpenerButton.image.sprite = _isOpened ? _openImg : _closeImg;

			int targetAmount = _isOpened ? Model.BonusSubSets.Count : 0;

			_pool ??= new LocalPool<BonusSubSetCompound>(_subItemPrototype, _subGroup);
			_pool.SetShowingAmount(targetAmount);

			for (int i = 0; i < targetAmount; i++)
			{
				_pool.BusyList[i].UpdateView(Model.BonusSubSets[i]);
				// The callback is set again on each open because rows taken from the pool may be
				// reused.
				_pool.BusyList[i].OnSubSetClicked = OnSubSetClicked;
				_pool.BusyList[i].gameObject.SetActive(true);
			}
		}
	}
}
