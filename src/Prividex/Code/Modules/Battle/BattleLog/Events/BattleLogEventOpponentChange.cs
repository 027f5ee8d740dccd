/*
 * Battle log record of an opponent change: user id, byte level, nickname and current health
 * points.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventOpponentChange : AbstractBattleLogEvent
    {
        internal int UserId { get; set; }
        internal byte Level { get; set; }
        internal string Nickname { get; set; }
        internal int CurrentHealthPoints { get; set; }
    }
}
