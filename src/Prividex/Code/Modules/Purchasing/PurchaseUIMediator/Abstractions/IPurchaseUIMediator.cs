/*
 * Declares a contract whose implementers supply one parameterless void method, GoToPayments.
 */
namespace Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions
{
    public interface IPurchaseUIMediator
    {
        void GoToPayments();
    }
}
