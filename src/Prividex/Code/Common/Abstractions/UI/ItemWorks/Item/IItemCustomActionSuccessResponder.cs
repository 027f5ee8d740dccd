/*
 * Callback after a custom action succeeds, given the item model and the action data used.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemCustomActionSuccessResponder
    {
        void RespondToItemCustomActionSuccess(IItemModel itemModel, IItemActionData actionData);
    }
}
