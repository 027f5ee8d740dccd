/*
 * Single-method contract for reloading the inventory.
 */
namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryReloadResponder
    {
        void Reload();
    }
}
