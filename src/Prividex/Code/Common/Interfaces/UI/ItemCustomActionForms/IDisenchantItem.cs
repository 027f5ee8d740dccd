/*
 * Shows the disenchanting form from the action data alone.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IDisenchantItem
    {
        void Show(IItemActionData actionData);
    }
}
