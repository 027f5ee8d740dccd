/*
 * Bank chest content model: the selected and current chest ids, whether extended access is active,
 * and a lookup of the chest id for a given item.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankChestContentModel
    {
        int SelectedChestId { get; }
        
        int CurrentChestId { get; }

        int GetChestIdOfItem(IItemModel itemModel);

        bool ExtendedAccessActive { get; }
    }
}
