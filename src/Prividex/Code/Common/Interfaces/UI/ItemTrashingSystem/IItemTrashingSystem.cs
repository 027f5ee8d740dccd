/*
 * Shows the trashing window for an item in one of two modes chosen by ItemTrashingModes: trashing
 * the item or dropping a gift.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemTrashingSystem
{
    public interface IItemTrashingSystem
    {
        void Show(IItemModel itemModel, ItemTrashingModes mode);
    }

    public enum ItemTrashingModes
    {
        TrashItem,
        DropGift
    }
}
