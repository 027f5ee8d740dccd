/*
 * Field change replacing chips of one type and level with another type and level.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class GlobalChipsReplaceData : AbstractFieldChange
    {
        public BattleProtocol.ChipTypes TypeFrom { get; set; }
        public byte LevelFrom { get; set; }
        public BattleProtocol.ChipTypes TypeTo { get; set; }
        public byte LevelTo { get; set; }
    }
}
