/*
 * Opens the item-trashing UI for the item model it is given.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.TrashItemSystem
{
    public interface IItemTrashingSystem
    {
        void Show(IItemModel itemModel);
    }
}
