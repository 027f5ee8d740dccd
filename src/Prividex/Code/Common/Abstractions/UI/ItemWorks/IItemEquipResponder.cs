/*
 * Callback after an item is equipped, given its model and the amount involved.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemEquipResponder
    {
        void HandleItemEquip(IItemModel itemModel, int amount);
    }
}
