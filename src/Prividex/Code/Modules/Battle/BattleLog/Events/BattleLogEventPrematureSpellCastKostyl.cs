/*
 * Spell cast record without nickname or level, holding only ability type, user id, IsMe flag and
 * ability title.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventPrematureSpellCastKostyl: AbstractBattleLogEvent
    {
        internal AbilityTypes AbilityType { get; set; }
        internal int UserId { get; set; }
        internal bool IsMe { get; set; }
        internal string AbilityTitle { get; set; }
    }
}
