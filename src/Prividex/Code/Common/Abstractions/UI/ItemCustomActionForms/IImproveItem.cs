/*
 * Improve form contract receiving both the action data and the item model the action belongs to.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IImproveItem
    {
        void Show(IItemActionData actionData, IItemModel itemModel);
    }
}
