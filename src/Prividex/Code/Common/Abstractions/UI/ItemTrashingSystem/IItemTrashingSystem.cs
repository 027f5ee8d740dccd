/*
 * One Show entry point serves both enum modes, so the same UI handles trashing an item and
 * dropping a gift.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemTrashingSystem
{
    public enum ItemTrashingModes
    {
        TrashItem,
        DropGift
    }

    public interface IItemTrashingSystem
    {
        void Show(IItemModel itemModel, ItemTrashingModes mode);
    }
}
