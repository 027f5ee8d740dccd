/*
 * Tracks which inventory item ids are marked as new. Ids arrive through RespondToNewInventoryItems
 * only while the MarkNewInventoryItems setting is on, and all marks are dropped when that setting
 * is turned off. Settings are fetched in Start, so incoming responses depend on Start having
 * already run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory
{
	internal class InventoryNewItemsMarker : MonoBehaviour, INewInventoryItemsResponder, INewInventoryItemsMarker
	{
		private List<long> newItemsIdsList;

		private ISettings settings;

		private void Awake()
		{
			newItemsIdsList = new List<long>();

			MainConvergence.Register(this);
		}

		private void OnDestroy()
		{
			MainConvergence.Unregister(this);
		}

		private void Start()
		{
			settings = MainConvergence.Ask<ISettings>();
			settings.AddSettingChangeHandler(BoolSettings.MarkNewInventoryItems, HandleMarkSettingChange);
		}

		private void HandleMarkSettingChange(bool value)
		{
			if (!value)
			{
				// Clears and notifies only when something is marked, so turning the setting off
				// with no marks raises nothing.
				if (newItemsIdsList.Any())
				{
					newItemsIdsList.Clear();
					OnChange?.Invoke();
				}
			}
		}

		public event Action OnChange;

		public void RespondToNewInventoryItems(List<long> itemIdsList)
		{
			if (settings.GetSetting(BoolSettings.MarkNewInventoryItems))
			{
				foreach (var itemId in itemIdsList)
				{
					// Skips ids already held, which keeps the list free of duplicates; OnChange
					// still fires even if nothing was added.
					if (!newItemsIdsList.Contains(itemId))
					{
						newItemsIdsList.Add(itemId);
					}
				}

				OnChange?.Invoke();
			}
		}

		public List<long> GetNewItemsIdsList()
		{
			// Returns a copy, so callers can't change the marked set directly.
			return newItemsIdsList.ToList();
		}

		public void SetItemAsNoLongerNew(long itemId)
		{
			newItemsIdsList.Remove(itemId);
			OnChange?.Invoke();
		}

		public void SetItemsAsNoLongerNew(List<long> itemIds)
		{
			itemIds.ForEach(itemId => newItemsIdsList.Remove(itemId));
			OnChange?.Invoke();
		}
	}
}
