/*
 * Battle event carrying SpellCastData; it is a separate type from BattleEventSpellCast, which
 * carries the same payload.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventPrematureSpellCastKostyl: AbstractBattleEvent
    {
        public SpellCastData SpellCastData { get; set; }
    }
}
