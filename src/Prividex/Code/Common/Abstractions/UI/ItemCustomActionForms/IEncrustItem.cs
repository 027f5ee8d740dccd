/*
 * Encrust form contract taking the action data, the base slot id and the stone slot id.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IEncrustItem
    {
        void Show(IItemActionData actionData, int baseSlotId, int stoneSlotId);
    }
}
