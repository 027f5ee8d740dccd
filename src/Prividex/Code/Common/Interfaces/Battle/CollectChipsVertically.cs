/*
 * Signature of a handler that receives the chip models collected along a vertical line.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void CollectChipsVertically(List<IChipModel> collectedChipsModels);
}
