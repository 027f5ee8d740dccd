/*
 * Supplies the inventory model; AbstractInventory hands out one of these.
 */
namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface IInventoryModelProvider {
        IInventoryModel GetInventoryModel();
    }
}
