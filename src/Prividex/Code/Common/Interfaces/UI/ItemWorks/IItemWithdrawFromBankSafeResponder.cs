/*
 * Callback for an item withdrawn from the bank safe; it gets the item model, its new id and the
 * amount moved.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemWithdrawFromBankSafeResponder
    {
        void HandleItemWithdrawnFromBankSafe(IItemModel itemModel, long newItemId, int amount);
    }
}
