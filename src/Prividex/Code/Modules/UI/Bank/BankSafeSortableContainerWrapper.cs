/*
 * Adapts the bank safe view to the sortable container base. It forwards the view's item-added and
 * filter-change events, exposes the item models and clears the filters when sort mode turns on.
 * Saving an order sends the item ids through the bank transceiver. On completion it runs the
 * caller's callback and then asks every reload responder to refetch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.SortableItemsContainer;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Bank
{
	internal class BankSafeSortableContainerWrapper : AbstractSortableItemsContainer
	{
		[SerializeField]
		private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

			[SerializeField]
			private BankSafeContentCompound controller;

			private bool isSortModeOn;
			
			private void Awake()
			{
				// Each single added model is wrapped in a one-element list to match the base
				// event.
				controller.OnItemAdded += itemModel => OnItemsAdded?.Invoke(new List<IItemModel> { itemModel });
				controller.OnAnyFilterChange += () =>
				{
					OnAnyFilterChange?.Invoke();
				};
			}

			public override bool IsAnyFilterActive => controller.IsAnyFilterActive;

			public override event Action OnAnyFilterChange;
			public override event Action<List<IItemModel>> OnItemsAdded;

			public override List<IItemModel> GetAllItems() => controller.GetAllItems().Select(item => item.Model).ToList();

			public override void SaveSorting(IEnumerable<long> itemIds, Action callback) => convergence.Ask<BankDataTransceiver>().SaveSafeSorting(itemIds, () =>
			{
				callback.Invoke();
				// Runs after the callback, so the caller finishes before the safe contents are
				// reloaded.
				convergence.AskAll<IBankSafeReloadInstructionResponder>().ForEach(responder => responder.RespondToBankSafeReloadInstruction());
			});

			public override bool IsSortModeOn
			{
				get => isSortModeOn;
				set
				{
					if (isSortModeOn != value)
					{
						isSortModeOn = value;

						if (isSortModeOn)
						{
							// Clearing the filters makes every item visible while sorting. Turning
							// sort mode off leaves the filters cleared.
							controller.ClearFilters();
						}
					}
				}
			}
	}
}
