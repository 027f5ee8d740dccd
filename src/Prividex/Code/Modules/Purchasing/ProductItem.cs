/*
 * Shows one store product as a row: Setup copies the product's localized title, description and
 * price into the three serialized text fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Prividex.Code.Modules.Purchasing {
  class ProductItem : MonoBehaviour {
    [SerializeField] TextMeshProUGUI titleField;
    [SerializeField] TextMeshProUGUI descriptionField;
    [SerializeField] TextMeshProUGUI priceField;

    public void Setup(Product product) {
      titleField.text = product.metadata.localizedTitle;
      descriptionField.text = product.metadata.localizedDescription;
      // Joins the numeric price and its formatted string, so a price of 0.99 with string "$0.99"
      // shows "0.99 / $0.99".
      priceField.text = product.metadata.localizedPrice + " / " + product.metadata.localizedPriceString;
    }
  }
}
