/*
 * Field change giving a chip type and a byte chip level for it.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class ChipsLevelUpByTypeData : AbstractFieldChange
    {
        public BattleProtocol.ChipTypes ChipType { get; set; }
        public byte ChipLevel { get; set; }
    }
}
