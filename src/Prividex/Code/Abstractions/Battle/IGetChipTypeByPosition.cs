/*
 * Looks up the chip type at a given Vector3Int cell.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IGetChipTypeByPosition
    {
        ChipTypes GetChipTypeByPosition(Vector3Int position);
    }
}
