/*
 * Supplies the IInventoryModel through a single getter.
 */
namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryModelProvider
    {
        IInventoryModel GetInventoryModel();
    }
}
