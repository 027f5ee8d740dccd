/*
 * Battle log record of a user's death: id, nickname, byte level, and separate IsMe and IsOpponent
 * flags.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventClientDead : AbstractBattleLogEvent
    {
        internal int UserId { get; set; }
        internal bool IsMe { get; set; }
        internal bool IsOpponent { get; set; }
        internal string Nickname { get; set; }
        internal byte Level { get; set; }
    }
}
