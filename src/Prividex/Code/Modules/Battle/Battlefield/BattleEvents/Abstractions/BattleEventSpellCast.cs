/*
 * Battle event carrying a SpellCastData payload in a settable property.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventSpellCast: AbstractBattleEvent
    {
        public SpellCastData SpellCastData { get; set; }
    }
}
