/*
 * Field change recording a caster, a target user, an effect id and a byte cooldown.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class BlockSpellData : AbstractFieldChange
    {
        public int CasterUserId;
        public int TargetUserId;
        public int EffectId;
        public byte Cooldown;
    }
}
