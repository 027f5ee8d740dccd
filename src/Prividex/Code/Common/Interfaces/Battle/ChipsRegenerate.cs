/*
 * Signature of a handler that receives the chip models that were regenerated, as a list.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void ChipsRegenerate(List<IChipModel> regeneratedChipModels);
}
