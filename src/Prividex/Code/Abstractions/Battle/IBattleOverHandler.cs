/*
 * Handles the end of a battle, given a BattleOverReasons value.
 */
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleOverHandler
    {
        void HandleBattleOver(BattleOverReasons reason);
    }
}
