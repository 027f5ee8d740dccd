/*
 * Rune application form contract, opened with the chosen action data and the id of the base slot.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IApplyRuneToItem
    {
        void Show(IItemActionData actionData, int baseSlotId);
    }
}
