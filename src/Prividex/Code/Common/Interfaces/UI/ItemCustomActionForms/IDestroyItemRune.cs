/*
 * Shows the form for destroying an item's rune from the action data.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IDestroyItemRune
    {
        void Show(IItemActionData actionData);
    }
}
