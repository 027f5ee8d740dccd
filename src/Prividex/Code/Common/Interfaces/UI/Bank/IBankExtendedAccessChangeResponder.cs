/*
 * Callback contract for a change in bank extended access; it passes whether that access is now
 * active.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankExtendedAccessChangeResponder
    {
        void RespondToBankExtendedAccessChange(bool isExtendedAccessNowActive);
    }
}
