/*
 * Shows the item improvement form from the action data and the item model.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IImproveItem
    {
        void Show(IItemActionData actionData, IItemModel itemModel);
    }
}
