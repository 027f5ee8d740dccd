/*
 * Implementers are told when extended access changes, along with its new state.
 */
namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankExtendedAccessChangeResponder
    {
        void RespondToBankExtendedAccessChange(bool isExtendedAccessNowActive);
    }
}
