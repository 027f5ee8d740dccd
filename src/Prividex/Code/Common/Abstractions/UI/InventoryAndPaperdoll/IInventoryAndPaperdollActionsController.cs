/*
 * Contract for equipping and unequipping an item; both directions take the same item model type,
 * so one model can be passed either way.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.InventoryAndPaperdoll
{
    public interface IInventoryAndPaperdollActionsController
    {
        void EquipItem(IItemModel itemModel);
        void UnequipItem(IItemModel itemModel);
    }
}
