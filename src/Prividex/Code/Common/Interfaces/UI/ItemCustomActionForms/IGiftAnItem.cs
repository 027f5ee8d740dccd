/*
 * Shows the form for gifting the given item model.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IGiftAnItem
    {
        void Show(IItemModel itemModel);
    }
}
