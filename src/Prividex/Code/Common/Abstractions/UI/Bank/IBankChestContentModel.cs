/*
 * Bank chest state: selected and current chest ids, a lookup of an item's chest id, and an
 * extended access flag.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankChestContentModel
    {
        int SelectedChestId { get; }
        int CurrentChestId { get; }
        int GetChestIdOfItem(IItemModel itemModel);
        bool ExtendedAccessActive { get; }
    }
}
