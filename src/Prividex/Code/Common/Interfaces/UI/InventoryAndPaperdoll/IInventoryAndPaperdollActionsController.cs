/*
 * Equips and unequips an item, given its IItemModel.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.InventoryAndPaperdoll
{
    public interface IInventoryAndPaperdollActionsController
    {
        void EquipItem(IItemModel itemModel);
        
        void UnequipItem(IItemModel itemModel);
    }
}
