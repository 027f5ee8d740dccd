/*
 * IUseKrine form contract receiving the action data and the krine item model.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IUseKrine
    {
        void Show(IItemActionData actionData, IItemModel krineItemModel);
    }
}
