/*
 * Reloadable inventory controller whose request variant can be set but not read.
 */
namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface IInventoryController : IInventoryReloadResponder {
        InventoryRequestVariants RequestVariant { set; }
    }
}
