/*
 * Builds a discount selection window from a sequence of discounts. For each discount it spawns one
 * entry under the container, joins it to the shared toggle group, and pre-marks it when its Id
 * matches the current discount. Pressing OK reads the selection at click time and passes the
 * chosen discount model, or null, to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Modules.UI.Shop.Instance;

namespace Prividex.Code.Modules.UI.Shop.ShopDiscountChoice
{
    internal class ShopDiscountChoiceWindowCompound : MonoBehaviour
    {
        [SerializeField]
        private GameObject entryPrefab;

        [SerializeField]
        private GameObject entriesContainer;

        [SerializeField]
        private ToggleGroup toggleGroup;

        [SerializeField]
        private Button okButton;

        internal void Setup(ShopInstanceModel shopModel, IEnumerable<ShopDiscountModel> discountsListCopy, ShopDiscountModel currentDiscount, Action<ShopDiscountModel> applyDiscountCallback)
        {
            List<ShopDiscountEntryCompound> entries = new List<ShopDiscountEntryCompound>();
            foreach (ShopDiscountModel item in discountsListCopy)
            {
                GameObject gameObject = Instantiate(entryPrefab, entriesContainer.transform);
                ShopDiscountEntryCompound component = gameObject.GetComponent<ShopDiscountEntryCompound>();
                // The null-conditional lets currentDiscount be null; in that case an entry starts
                // marked only if its own Id equals null.
                component.Setup(shopModel, item, toggleGroup, item.Id == currentDiscount?.Id);
                entries.Add(component);
            }
            okButton.onClick.AddListener(delegate
            {
                // The list is captured by the closure, so the entry is found when OK is clicked.
                // Find takes the first selected entry and yields null when none is selected.
                applyDiscountCallback.Invoke(entries.Find((ShopDiscountEntryCompound entry) => entry.IsSelected)?.DiscountModel);
            });
        }
    }
}
