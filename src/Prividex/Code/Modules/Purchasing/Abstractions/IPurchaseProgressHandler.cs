/*
 * Receives progress notifications for three stages (initialization, purchase and purchase
 * confirmation), each with its own begin, success and failure method. Failures carry an error
 * string, and the purchase and confirmation calls also carry the product concerned.
 */
namespace Prividex.Code.Modules.Purchasing.Abstractions
{
    public interface IPurchaseProgressHandler
    {
        void HandleInitializeBegin();
        void HandleInitializeSuccess();
        void HandleInitializeFailure(string error);
        void HandlePurchaseBegin(IPurchasingProduct product);
        void HandlePurchaseSuccess(IPurchasingProduct product);
        void HandlePurchaseFailure(IPurchasingProduct product, string error);
        void HandlePurchaseConfirmationBegin(IPurchasingProduct product);
        void HandlePurchaseConfirmationSuccess(IPurchasingProduct product);
        void HandlePurchaseConfirmationFailure(IPurchasingProduct product, string error);
    }
}
