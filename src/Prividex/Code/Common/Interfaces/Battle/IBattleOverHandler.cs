/*
 * Handles the end of a battle, given the reason it ended.
 */
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleOverHandler {
        void HandleBattleOver(BattleOverReasons reason);
    }
}
