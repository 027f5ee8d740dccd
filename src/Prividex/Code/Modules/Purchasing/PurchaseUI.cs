/*
 * Starts Unity IAP on Start with two consumable product IDs and registers itself as the store
 * listener. When initialization succeeds, it keeps the store controller and creates one
 * ProductItem row under the container for each product the store returns. When initialization
 * fails, it only logs the reason.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace Prividex.Code.Modules.Purchasing {
  class PurchaseUI : ConvergedMonoBehaviour, IStoreListener {
    [SerializeField] ProductItem productItemPrefab;
    [SerializeField] Transform productItemsContainer;
    IStoreController controller = null;

    void Start() {
      var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
      builder.AddProduct("testproduct", ProductType.Consumable);
      builder.AddProduct("testproduct2", ProductType.Consumable);
      // Initialization is asynchronous, and the result comes back through OnInitialized or
      // OnInitializeFailed, so controller stays null until it succeeds.
      UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
      this.controller = controller;
      this.Trace(LogType.Warning, "#### Initialized!");
      foreach (var product in this.controller.products.all) {
        this.Trace("####", product.metadata.localizedTitle);
        var productItem = Instantiate(productItemPrefab, productItemsContainer);
        productItem.Setup(product);
      }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
      this.Trace(LogType.Error, error);
    }

    /// <summary>
    /// Reports every purchase as Complete right away, so the store finishes the transaction at
    /// once.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent) {
      return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {

    }
  }
}
