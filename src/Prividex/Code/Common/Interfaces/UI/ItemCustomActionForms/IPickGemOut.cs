/*
 * Shows the form for picking a gem out, from the action data.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IPickGemOut
    {
        void Show(IItemActionData actionData);
    }
}
