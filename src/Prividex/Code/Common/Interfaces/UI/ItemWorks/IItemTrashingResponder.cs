/*
 * Callback for an item being trashed, with the change in its amount.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemTrashingResponder
    {
        void HandleItemTrashing(IItemModel itemModel, int amountChange);
    }
}
