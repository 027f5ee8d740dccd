/*
 * Shows the enchanting form, given the action data and the base slot id.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IEnchantItem
    {
        void Show(IItemActionData actionData, int baseSlotId);
    }
}
