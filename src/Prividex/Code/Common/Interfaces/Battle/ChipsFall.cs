/*
 * Signature of a handler that receives each fallen chip model mapped to its final grid cell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void ChipsFall(Dictionary<IChipModel, Vector3Int> finalChipsPositions);
}
