/*
 * Declares the purchasing controller contract: initialize with a completion callback, list the
 * products, and buy a given product.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.Purchasing.Abstractions
{
    public interface IPurchaseController
    {
        void Initialize(System.Action onInitializedCallback);
        List<IPurchasingProduct> GetProducts();
        void PurchaseProduct(IPurchasingProduct product);
    }
}
