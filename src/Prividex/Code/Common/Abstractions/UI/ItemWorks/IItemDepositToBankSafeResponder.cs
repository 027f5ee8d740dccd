/*
 * Callback after an item is deposited to the bank safe, given the item model, the new item id and
 * the amount.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemDepositToBankSafeResponder
    {
        void HandleItemDepositedToBankSafe(IItemModel itemModel, long newItemId, int amount);
    }
}
