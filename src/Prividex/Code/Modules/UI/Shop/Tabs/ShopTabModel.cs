/*
 * Per-tab data holder for an items list and a discounts list. Each setter replaces its list and
 * raises the matching event, so listeners re-read through the copy properties.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Shop.ShopDiscountChoice;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.Tabs
{
    internal class ShopTabModel : ScriptableObject
    {
        private List<IItemModel> itemsList;

        private List<ShopDiscountModel> discountsList;

        internal event Action OnNewItemsList;

        internal event Action OnNewDiscountsList;

        internal string Id { get; set; }

        internal string Name { get; set; }

        internal void SetItemsList(List<IItemModel> newList)
        {
            // Stores the reference without copying it. The event fires even for the same or a null
            // list.
            itemsList = newList;
            this.OnNewItemsList?.Invoke();
        }

        internal void SetDiscountsList(List<ShopDiscountModel> newList)
        {
            discountsList = newList;
            this.OnNewDiscountsList?.Invoke();
        }

        /// <summary>
        /// ToList gives a shallow copy, so callers can't change the stored list, though the items
        /// are shared. A list that was never set yields an empty list.
        /// </summary>
        internal IEnumerable<IItemModel> ItemsListCopy => itemsList?.ToList() ?? new List<IItemModel>();

        internal List<ShopDiscountModel> DiscountsListCopy => discountsList?.ToList() ?? new List<ShopDiscountModel>();
    }
}
