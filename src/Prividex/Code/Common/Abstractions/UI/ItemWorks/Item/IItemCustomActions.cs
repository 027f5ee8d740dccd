/*
 * Contract for showing the custom actions available for one item model.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemCustomActions
    {
        void ShowCustomActionsForItem(IItemModel itemModel);
    }
}
