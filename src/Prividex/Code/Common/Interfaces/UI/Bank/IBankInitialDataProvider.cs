/*
 * Exposes the bank's IBankInitialData as a read-only property.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankInitialDataProvider
    {
        IBankInitialData InitialData { get; }
    }
}
