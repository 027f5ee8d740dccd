/*
 * Returns the chip type found at a given grid cell.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IGetChipTypeByPosition {
        ChipTypes GetChipTypeByPosition(Vector3Int position);
    }
}
