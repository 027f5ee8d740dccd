/*
 * Form contract for picking a rune out, opened with only the action data.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IPickRuneOut
    {
        void Show(IItemActionData actionData);
    }
}
