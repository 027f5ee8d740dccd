/*
 * Battle log record of an ability message for a user. It has the same ability fields as
 * BattleLogEventBuffAdded (title, AbilityTypes value, over-time effect id), plus the user's
 * nickname and level.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventCustomAbilityLogMessage : AbstractBattleLogEvent
    {
        internal int UserId { get; set; }
        internal bool IsMe { get; set; }
        internal string Nickname { get; set; }
        internal byte Level { get; set; }
        internal string AbilityTitle { get; set; }
        internal AbilityTypes AbilityType { get; set; }
        internal int OvertimeEffectId { get; set; }
    }
}
