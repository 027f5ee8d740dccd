/*
 * Anything that can be told to reload its inventory data.
 */
namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface IInventoryReloadResponder {
        void Reload();
    }
}
