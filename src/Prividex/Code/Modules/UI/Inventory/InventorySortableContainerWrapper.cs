using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Abstractions.SortableItemsContainer;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory
{
	internal class InventorySortableContainerWrapper : AbstractSortableItemsContainer
	{
		[SerializeField]
		private Inventory controller;

		private IInventoryModel inventoryModel;

		private bool isSortModeOn;

		public override event Action OnAnyFilterChange;
		public override event Action<List<IItemModel>> OnItemsAdded;

		private void Awake()
		{
			controller.GetInventoryModelWhenReady(HandleInventoryModel);
		}

		private void HandleInventoryModel(IInventoryModel model)
		{
			this.inventoryModel = model;

			// This container item can listen to very few events of the inventory model.
			// The container item needs to be notified about the change of item filters - because the
			// item holds filtering controls that hide/show the chosen filter type.

			// And the container item needs to be notified about the need to add new items to existing
			// ones because basically when this item changes it so that all the items are taken away and re-added
			// the items controls in this container item get glitched and become broken.
			// Because of that this container item listens for news of new items and adds them manually without
			// taking into account the existing items.
			inventoryModel.OnAnyFilterChange += () =>
			{
				OnAnyFilterChange?.Invoke();
			};

			inventoryModel.OnItemsAdded += items =>
				{
					OnItemsAdded?.Invoke(items);
				};
		}

		public override bool IsAnyFilterActive =>
			inventoryModel.IsAnyFilterActive;

		public override List<IItemModel> GetAllItems()
		{
			// Only items carrying the active tab's tag are offered for sorting, matching the order
			// saved for that tag.
			return inventoryModel.GetAllItems().Where(itemModel => itemModel.CheckTag(inventoryModel.ActiveTabTag))
				.ToList();
		}

		/// <summary>
		/// The order is saved under the tab tag active at call time; the caller's callback runs
		/// before every reload responder, after the save completes.
		/// </summary>
		public override void SaveSorting(IEnumerable<long> itemIds, Action callback)
		{
			MainConvergence.Ask<InventoryDataTransceiver>().SaveSorting(
				inventoryModel.ActiveTabTag,
				itemIds,
				() =>
				{
					callback.Invoke();

					// Every registered reload responder reloads, so all views pick up the saved
					// order.
					MainConvergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
				}
			);
		}

		public override bool IsSortModeOn
		{
			get => isSortModeOn;
			set
			{
				// Setting the same value again is a no-op, so filters are not cleared twice.
				if (isSortModeOn == value)
				{
					return;
				}

				isSortModeOn = value;

				if (isSortModeOn)
				{
					// Filters are cleared on entering sort mode so the whole tab's items can be
					// reordered, not only a filtered subset.
					inventoryModel.ClearFilters();
				}
			}
		}
	}
}
