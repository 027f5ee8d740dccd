/*
 * Callback contract for reacting to a gift item being dropped.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IGiftDropResponder
    {
        void RespondToGiftDropping(IItemModel itemModel);
    }
}
