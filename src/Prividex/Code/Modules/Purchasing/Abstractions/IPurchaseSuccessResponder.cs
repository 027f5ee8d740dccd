/*
 * Declares a parameterless hook for reacting to a successful purchase.
 */
namespace Prividex.Code.Modules.Purchasing.Abstractions
{
    public interface IPurchaseSuccessResponder
    {
        void RespondToPurchaseSuccess();
    }
}
