/*
 * The new chip type and level for one cell; unlike its siblings, this is not itself a field
 * change.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class OneChipChangeData
    {
        public Vector3Int Cell { get; set; }
        public BattleProtocol.ChipTypes NewType { get; set; }
        public byte NewLevel { get; set; }
    }
}
