/*
 * Callback that receives the model of an item dropped as a gift.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IGiftDropResponder
    {
        void RespondToGiftDropping(IItemModel itemModel);
    }
}
