/*
 * Form contract for picking a gem out, opened with only the action data.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IPickGemOut
    {
        void Show(IItemActionData actionData);
    }
}
