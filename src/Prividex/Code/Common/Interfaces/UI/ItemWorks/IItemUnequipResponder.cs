/*
 * Callback for an item being unequipped, with the amount.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemUnequipResponder
    {
        void HandleItemUnequip(IItemModel itemModel, int amount);
    }
}
