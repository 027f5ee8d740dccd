/*
 * Callback for an item deposited to a bank chest; it gets the item model, the item's new id and
 * the amount moved.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemDepositToBankChestResponder
    {
        void HandleItemDepositedToBankChest(IItemModel itemModel, long newItemId, int amount);
    }
}
