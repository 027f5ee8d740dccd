/*
 * Shows a badge's current cost and, when it differs, its earlier cost. It reads both from the item
 * model and refreshes whenever the model raises its badge-cost event.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.Items {
    internal class ShopBadgeItemViewExtension : MonoBehaviour {
        [SerializeField] private GameObject wasGroup;
        [SerializeField] private TextMeshProUGUI wasField;
        [SerializeField] private TextMeshProUGUI nowField;
        private IItemModel model;

        internal void SetModel(IItemModel badgeModel) {
            model = badgeModel;
            // Subscribing before the first refresh keeps the labels in step with later changes to
            // the model's costs.
            model.OnBadgeCostsChange += UpdateFromModel;
            UpdateFromModel();
        }

        private void UpdateFromModel() {
            // The old price shows only when both costs are non-zero and different, so was 120 and
            // now 100 shows both, while a was of 0 hides the old price.
            if (model.BadgeCostWas != 0 && model.BadgeCost != 0 && model.BadgeCostWas != model.BadgeCost) {
                wasGroup.SetActive(true);
                wasField.text = model.BadgeCostWas.ToString();
            } else {
                wasGroup.SetActive(false);
            }

            nowField.text = model.BadgeCost.ToString();
        }
    }
}
