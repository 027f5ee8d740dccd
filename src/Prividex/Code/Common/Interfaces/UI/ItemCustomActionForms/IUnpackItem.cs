/*
 * Shows the unpacking form, given the action data and the model of the item being unpacked.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IUnpackItem
    {
        void Show(IItemActionData actionData, IItemModel unpackingItemModel);
    }
}
