/*
 * Signature of a handler that is told which chip models changed, passed as one list.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void ChipsChange(List<IChipModel> changedChipModels);
}
