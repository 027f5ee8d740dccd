/*
 * Battle log record of an ability effect on a user: user id, IsMe flag, ability title,
 * AbilityTypes value and an over-time effect id.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventBuffAdded: AbstractBattleLogEvent
    {
        internal int UserId { get; set; }
        internal bool IsMe { get; set; }
        internal string AbilityTitle { get; set; }
        internal AbilityTypes AbilityType { get; set; }
        internal int OvertimeEffectId { get; set; }
    }
}
