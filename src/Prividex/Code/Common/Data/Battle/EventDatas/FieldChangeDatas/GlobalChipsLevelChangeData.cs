/*
 * Field change applying a signed int level delta to one chip type, with byte minimum and maximum
 * levels.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class GlobalChipsLevelChangeData : AbstractFieldChange
    {
        public int Delta { get; set; }
        public BattleProtocol.ChipTypes ChipType { get; set; }
        public byte MinimumChipLevel { get; set; }
        public byte MaximumChipLevel { get; set; }
    }
}
