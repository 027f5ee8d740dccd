/*
 * Signature of a handler that receives the chip models whose level went up, as a list.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void ChipsLevelUp(List<IChipModel> levelledUpChipModels);
}
