/*
 * Exposes the bank's initial data through one read-only property.
 */
using Prividex.Code.Common.EnumsAndConstants.Bank;

namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankInitialDataProvider
    {
        IBankInitialData InitialData { get; }
    }
}
