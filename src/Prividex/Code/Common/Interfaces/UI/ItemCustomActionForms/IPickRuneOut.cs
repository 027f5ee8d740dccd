/*
 * Shows the form for picking a rune out, from the action data.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IPickRuneOut
    {
        void Show(IItemActionData actionData);
    }
}
