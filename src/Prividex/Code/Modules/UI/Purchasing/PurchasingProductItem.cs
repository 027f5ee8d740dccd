/*
 * Fills one product entry in a purchase list and wires its purchase button to a callback supplied
 * by the caller.
 */
using System;
using Prividex.Code.Modules.Purchasing.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Purchasing
{
    public class PurchasingProductItem : MonoBehaviour
    {
        [SerializeField] private GameObject bonusTag;
        [SerializeField] private GameObject bestValueTag;
        [SerializeField] private TextMeshProUGUI crystalsField;
        [SerializeField] private TextMeshProUGUI bonusField;
        [SerializeField] private TextMeshProUGUI priceField;
        [SerializeField] private Button purchaseButton;


        public void Setup(IPurchasingProduct product, Action purchaseCallback)
        {
            crystalsField.text = product.CrystalsAmount;
            // The bonus tag follows whether a crystals amount exists, not the name-coins value
            // shown in the bonus field.
            bonusTag.SetActive(product.CrystalsAmount != null);
            bonusField.text = product.NameCoinsAmount;
            priceField.text = product.Price;
            bestValueTag.SetActive(product.IsBestValue);
            // AddListener appends, so calling Setup again on the same item makes one click run
            // every supplied callback; a null callback makes the click do nothing.
            purchaseButton.onClick.AddListener(() => { purchaseCallback?.Invoke(); });
        }
        /// <summary>
        /// Crystals, name coins and best-value come from the arguments, but the price still comes
        /// from the product.
        /// </summary>
        public void Setup(IPurchasingProduct product, string crystals, string nameCoins, bool isBestValue, Action purchaseCallback)
        {
            crystalsField.text = crystals;
            bonusTag.SetActive(crystals != null);
            bonusField.text = nameCoins;
            priceField.text = product.Price;
            bestValueTag.SetActive(isBestValue);
            purchaseButton.onClick.AddListener(() => { purchaseCallback?.Invoke(); });
        }
    }
}
