/*
 * Supplies the IBankChestContentModel through a single getter.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankChestContentModelProvider
    {
        IBankChestContentModel GetModel();
    }
}
