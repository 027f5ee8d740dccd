/*
 * Rune destruction form contract, opened with only the action data of the chosen action.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IDestroyItemRune
    {
        void Show(IItemActionData actionData);
    }
}
