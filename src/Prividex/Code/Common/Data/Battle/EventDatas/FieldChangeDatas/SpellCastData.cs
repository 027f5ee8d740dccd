/*
 * Spell cast field change: the ability type, the caster's user id, ability and articule ids, a
 * short manual target and int target data.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class SpellCastData : AbstractFieldChange
    {
        public BattleProtocol.AbilityTypes Type { get; set; }
        public int UserId { get; set; }
        public int AbilityId { get; set; }
        public int ArticuleId { get; set; }
        public short ManualTarget { get; set; }
        public int TargetData { get; set; }
    }
}
