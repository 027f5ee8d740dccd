/*
 * Implements IStoreListener so Unity IAP can call back into this class. Initialize records a
 * callback, registers the serialized ids as consumables and starts the store. OnInitialized then
 * keeps the store controller that PurchaseProduct and GetProducts rely on. Purchase results come
 * back through ProcessPurchase or OnPurchaseFailed. Each step is reported to every progress
 * handler present at that moment, and a success also reaches the purchase success responders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.Purchasing.Abstractions;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Prividex.Code.Modules.Purchasing {
  /// <summary>
  /// Sells the configured products through Unity IAP and tells every IPurchaseProgressHandler of
  /// each step.
  /// </summary>
  class PurchaseController : ConvergedMonoBehaviour, IPurchaseController, IStoreListener {
    /// <summary>
    /// Each id is used as the product's id in the builder.
    /// </summary>
    [SerializeField] List<string> productIds;

    IStoreController controller;
    Action onInitialized;

    /// <summary>
    /// Asked anew at each use, so handlers registered after initialization are still told.
    /// </summary>
    List<IPurchaseProgressHandler> Handlers => Convergence.AskAll<IPurchaseProgressHandler>();

    public void Initialize(Action onInitializedCallback) {
      // The callback runs only on success; a failed initialization tells the handlers but never
      // calls it.
      onInitialized = onInitializedCallback;
      Handlers.ForEach(handler => handler.HandleInitializeBegin());
      var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
      productIds.ForEach(id => builder.AddProduct(id, ProductType.Consumable));
      UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Empty until the store has initialized.
    /// </summary>
    public List<IPurchasingProduct> GetProducts() =>
      controller?.products.all.Select(product => (IPurchasingProduct) new StoreProduct(product)).ToList() ?? new List<IPurchasingProduct>();

    /// <summary>
    /// Call only after initialization succeeded, because the controller is null until OnInitialized
    /// sets it.
    /// </summary>
    public void PurchaseProduct(IPurchasingProduct product) {
      Handlers.ForEach(handler => handler.HandlePurchaseBegin(product));
      controller.InitiatePurchase(product.StoreSpecificId);
    }

    /// <summary>
    /// The parameter shadows the field, hence the explicit this.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
      this.controller = controller;
      Handlers.ForEach(handler => handler.HandleInitializeSuccess());
      onInitialized?.Invoke();
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
      Handlers.ForEach(handler => handler.HandleInitializeFailure(error.ToString()));
    }

    /// <summary>
    /// Returning Complete closes the transaction immediately, and no pending state is kept for a
    /// later confirmation.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent) {
      var product = new StoreProduct(purchaseEvent.purchasedProduct);
      Handlers.ForEach(handler => handler.HandlePurchaseSuccess(product));
      Convergence.AskAll<IPurchaseSuccessResponder>().ForEach(responder => responder.RespondToPurchaseSuccess());
      return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// The failure reason reaches handlers as the enum member's name.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
      Handlers.ForEach(handler => handler.HandlePurchaseFailure(new StoreProduct(product), failureReason.ToString()));
    }

    /// <summary>
    /// A store product as the purchase screens show it: the store's title and description stand
    /// for the amounts.
    /// </summary>
    class StoreProduct : IPurchasingProduct {
      readonly Product product;
      public StoreProduct(Product product) => this.product = product;
      public string StoreSpecificId => product.definition.storeSpecificId;
      public string Price => product.metadata.localizedPriceString;
      public string CrystalsAmount => product.metadata.localizedTitle;
      public string NameCoinsAmount => product.metadata.localizedDescription;
      /// <summary>
      /// No product is ever marked as best value.
      /// </summary>
      public bool IsBestValue => false;
    }
  }
}
