/*
 * Declares a callback contract that takes one string message meant for the battle log.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Abstractions
{
    public interface IBattleLogAddMessageResponder
    {
        void RespondToBattleLogAddMessage(string message);
    }
}
