/*
 * Callback when an item is trashed, given its model and the change in its amount.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemTrashingResponder
    {
        void HandleItemTrashing(IItemModel itemModel, int amountChange);
    }
}
