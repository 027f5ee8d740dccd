/*
 * Battle log record of a disqualified user: id, nickname, byte level and an IsMe flag.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventClientDisqualified : AbstractBattleLogEvent
    {
        internal int UserId { get; set; }
        internal bool IsMe { get; set; }
        internal string Nickname { get; set; }
        internal byte Level { get; set; }
    }
}
