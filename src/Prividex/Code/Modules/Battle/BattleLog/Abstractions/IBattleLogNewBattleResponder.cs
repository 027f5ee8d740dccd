/*
 * Declares a callback contract with no arguments, signalling a new battle to the battle log.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Abstractions
{
    public interface IBattleLogNewBattleResponder
    {
        void RespondToBattleLogNewBattle();
    }
}
