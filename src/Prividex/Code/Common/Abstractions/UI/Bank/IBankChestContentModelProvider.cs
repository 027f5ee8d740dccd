/*
 * Returns the bank chest content model through one getter.
 */
namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankChestContentModelProvider
    {
        IBankChestContentModel GetModel();
    }
}
