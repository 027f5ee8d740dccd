/*
 * Callback for an item being equipped, with the amount equipped.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemEquipResponder
    {
        void HandleItemEquip(IItemModel itemModel, int amount);
    }
}
