/*
 * Explosion field change: the origin cell, a byte range, and the type and level of the exploded
 * chip.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class ExplosionData : AbstractFieldChange
    {
        public Vector3Int FromCell { get; set; }
        public byte Range { get; set; }
        public BattleProtocol.ChipTypes ExplodedChipType { get; set; }
        public byte ExplodedChipLevel { get; set; }
    }
}
