/*
 * Shows a hint for a given item model and closes the current hint.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.Hints
{
    public interface IItemHintManager
    {
        void ShowHint(IItemModel model);
        
        void CloseHint();
    }
}
