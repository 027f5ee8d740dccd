/*
 * Contract for showing a hint built from an item model and for closing the hint that is shown.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.Hints
{
    public interface IItemHintManager
    {
        void ShowHint(IItemModel model);
        void CloseHint();
    }
}
