/*
 * Battle log record of a user casting an ability: AbilityTypes value, title, user id, nickname,
 * level and IsMe flag. It is the fuller counterpart of the spell-cast Kostyl record.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventSpellCast : AbstractBattleLogEvent
    {
        internal AbilityTypes AbilityType { get; set; }
        internal int UserId { get; set; }
        internal string Nickname { get; set; }
        internal byte Level { get; set; }
        internal bool IsMe { get; set; }
        internal string AbilityTitle { get; set; }
    }
}
