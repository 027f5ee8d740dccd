/*
 * Seal form contract with two entry points: one starts from an item model, the other from a target
 * player's id and nickname.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms
{
    public interface IApplySeal
    {
        void Show(IItemModel itemModel);
        void Show(long targetPlayerId, string targetPlayerNickname);
    }
}
