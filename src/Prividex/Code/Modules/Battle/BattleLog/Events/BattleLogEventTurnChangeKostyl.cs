/*
 * Battle log record of a turn change: an IsMyTurn flag plus user id, nickname and level, the last
 * three declared public.
 */
namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventTurnChangeKostyl : AbstractBattleLogEvent
    {
        internal bool IsMyTurn { get; set; }
        public int UserId { get; set; }
        public string Nickname { get; set; }
        public byte Level { get; set; }
    }
}
