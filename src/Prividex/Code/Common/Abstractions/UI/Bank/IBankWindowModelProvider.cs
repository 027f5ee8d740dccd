/*
 * Returns the bank window model through one getter.
 */
namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankWindowModelProvider
    {
        IBankWindowModel GetModel();
    }
}
