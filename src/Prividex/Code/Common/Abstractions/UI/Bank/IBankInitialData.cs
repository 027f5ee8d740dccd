/*
 * Initial bank settings: a list of tab names, plus action and exit links.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Bank;

namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankInitialData
    {
        List<BankTabNames> Tabs { get; }
        string ActionLink { get; }
        string ExitLink { get; }
    }
}
