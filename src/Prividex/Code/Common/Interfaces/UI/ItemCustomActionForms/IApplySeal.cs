/*
 * Shows the seal form either for an item model or for a target player given by id and nickname.
 */
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.ItemCustomActionForms
{
    public interface IApplySeal
    {
        void Show(IItemModel itemModel);

        void Show(long targetPlayerId, string targetPlayerNickname);
    }
}
