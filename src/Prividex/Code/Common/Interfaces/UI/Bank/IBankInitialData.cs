/*
 * Initial bank data: the list of tabs to show, named by BankTabNames, plus an action link and an
 * exit link.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Bank;

namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankInitialData
    {
        List<BankTabNames> Tabs { get; }

        string ActionLink { get; }
        
        string ExitLink { get; }
    }
}
