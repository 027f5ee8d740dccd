/*
 * Disenchant form contract, opened with only the action data of the chosen item action.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IDisenchantItem
    {
        void Show(IItemActionData actionData);
    }
}
