/*
 * Compares items and item models by model Id, returning false when either side is null, so two
 * nulls never count as the same.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace VelroLix
{
    public static class ItemsExtensions
    {
        public static bool IsTheSameAs(this IItem item, IItem comparison) => item != null && comparison != null && item.Model.IsTheSameAs(comparison.Model);
        
        public static bool IsTheSameAs(this IItemModel itemModel, IItemModel comparison) => itemModel != null && comparison != null && itemModel.Id == comparison.Id;
    }
}
