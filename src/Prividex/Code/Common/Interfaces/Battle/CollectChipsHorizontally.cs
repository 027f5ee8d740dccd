/*
 * Signature of a handler that receives the chip models collected along a horizontal line.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void CollectChipsHorizontally(List<IChipModel> collectedChipsModels);
}
