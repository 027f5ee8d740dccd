/*
 * Signature of a handler that receives the chip models that exploded, as a list.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void ChipsExplosion(List<IChipModel> explodedChipsModels);
}
