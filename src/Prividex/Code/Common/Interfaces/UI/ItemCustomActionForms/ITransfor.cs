/*
 * Shows the transfor form from the action data and an item model.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface ITransfor
    {
        void Show(IItemActionData actionData, IItemModel itemModel);
    }
}
