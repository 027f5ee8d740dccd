/*
 * Callback for an item deposited to the bank safe; it gets the item model, its new id and the
 * amount.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemDepositToBankSafeResponder
    {
        void HandleItemDepositedToBankSafe(IItemModel itemModel, long newItemId, int amount);
    }
}
