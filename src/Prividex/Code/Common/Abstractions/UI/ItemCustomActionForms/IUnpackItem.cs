/*
 * Unpack form contract taking the action data and the model of the item being unpacked.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IUnpackItem
    {
        void Show(IItemActionData actionData, IItemModel unpackingItemModel);
    }
}
