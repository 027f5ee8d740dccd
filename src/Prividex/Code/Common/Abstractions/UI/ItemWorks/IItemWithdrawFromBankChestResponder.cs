/*
 * Callback after an item is withdrawn from the bank chest, given the item model, the new item id
 * and the amount.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemWithdrawFromBankChestResponder
    {
        void HandleItemWithdrawnFromBankChest(IItemModel itemModel, long newItemId, int amount);
    }
}
