/*
 * Callback after an item is unequipped, given its model and the amount involved.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemUnequipResponder
    {
        void HandleItemUnequip(IItemModel itemModel, int amount);
    }
}
