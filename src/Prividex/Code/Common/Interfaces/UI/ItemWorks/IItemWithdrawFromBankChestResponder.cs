/*
 * Callback for an item withdrawn from a bank chest; it gets the item model, its new id and the
 * amount moved.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemWithdrawFromBankChestResponder
    {
        void HandleItemWithdrawnFromBankChest(IItemModel itemModel, long newItemId, int amount);
    }
}
