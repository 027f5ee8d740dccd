/*
 * Shows the krine form from the action data and the krine item's model.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IUseKrine
    {
        void Show(IItemActionData actionData, IItemModel krineItemModel);
    }
}
