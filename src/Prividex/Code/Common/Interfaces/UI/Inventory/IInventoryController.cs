/*
 * Inventory controller that can reload, inherited from IInventoryReloadResponder, and takes its
 * request variant through a write-only property.
 */
using Prividex.Code.Common.EnumsAndConstants.Inventory;

namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryController : IInventoryReloadResponder
    {
        InventoryRequestVariants RequestVariant { set; }
    }
}
