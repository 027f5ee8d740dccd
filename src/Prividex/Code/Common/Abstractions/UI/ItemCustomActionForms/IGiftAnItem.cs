/*
 * Gift form contract, opened with the model of the item being given.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IGiftAnItem
    {
        void Show(IItemModel itemModel);
    }
}
