/*
 * Adapts the bank chest content controller to the generic sortable items container. It relays the
 * controller's item-added and filter-change events, exposes the controller's items as models, and
 * saves a new item order for the chest named by SelectedChestId through the bank data transceiver.
 * After the save completes, it tells every registered chest-reload responder to refresh. Entering
 * sort mode clears the controller's filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.SortableItemsContainer;
using Prividex.Code.Common.EnumsAndConstants.Bank;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Bank
{
    internal class BankChestSortableContainerWrapper : AbstractSortableItemsContainer
    {
        [SerializeField] private AbstractConvergence convergence;
        [SerializeField] private BankChestContentCompound controller;

        private bool isSortModeOn;

        /// <summary>
        /// Must be set before SaveSorting is called, because it is the chest id sent with the new
        /// order.
        /// </summary>
        internal int SelectedChestId { private get; set; }

        public override event Action OnAnyFilterChange;
        public override event Action<List<IItemModel>> OnItemsAdded;
        
        /// <summary>
        /// Subscribes in Awake so the controller's events are forwarded before any item is added.
        /// </summary>
        private void Awake()
        {
            controller.OnItemAdded += itemModel =>
            {
                // The controller reports one item at a time, so each one is wrapped in a
                // single-element list to match the container's list-based event.
                OnItemsAdded?.Invoke(new List<IItemModel> {itemModel});
            };
            
            controller.OnAnyFilterChange += () =>
            {
                OnAnyFilterChange?.Invoke();
            };
        }

        public override bool IsAnyFilterActive =>
            controller.IsAnyFilterActive;

        /// <summary>
        /// Unwraps each controller entry into its IItemModel, keeping the controller's order.
        /// </summary>
        public override List<IItemModel> GetAllItems()
            => controller.GetAllItems().Select(item => item.Model).ToList();

        public override void SaveSorting(IEnumerable<long> itemIds, Action callback)
        {
            // Both steps wait for the transceiver's completion callback: the caller's callback
            // runs first, then all chest-reload responders are asked to refresh.
            convergence.Ask<BankDataTransceiver>().SaveChestSorting(itemIds, SelectedChestId, () =>
            {
                callback.Invoke();
                convergence.AskAll<IBankChestReloadInstructionResponder>()
                    .ForEach(responder => responder.RespondToBankChestReloadInstruction());
            });
        }

        public override bool IsSortModeOn
        {
            get => isSortModeOn;
            // Setting the same value again is ignored. Turning sort mode on clears filters, so the
            // full item list is sorted. Turning it off leaves the filters as they are.
            set
            {
                if (isSortModeOn == value)
                {
                    return;
                }

                isSortModeOn = value;
                if (isSortModeOn)
                {
                    controller.ClearFilters();
                }
            }
        }
    }
}
