/*
 * Enchant form contract taking the action data plus the id of the base slot involved.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IEnchantItem
    {
        void Show(IItemActionData actionData, int baseSlotId);
    }
}
