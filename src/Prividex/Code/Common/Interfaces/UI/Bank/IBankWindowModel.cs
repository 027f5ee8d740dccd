/*
 * Bank window model that reports which bank tab is currently open, as a BankTabNames value.
 */
using Prividex.Code.Common.EnumsAndConstants.Bank;

namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankWindowModel
    {
        BankTabNames GetCurrentlyOpenBankTabName();
    }
}
