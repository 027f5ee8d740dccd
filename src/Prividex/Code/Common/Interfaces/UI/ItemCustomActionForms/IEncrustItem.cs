/*
 * Shows the encrustation form, given the action data, the base slot id and the stone slot id.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IEncrustItem
    {
        void Show(IItemActionData actionData, int baseSlotId, int stoneSlotId);
    }
}
