/*
 * Primary inventory data that carries only the number of items.
 */
namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface IInventoryPrimaryData {
        int ItemsCount { get; }
    }
}
