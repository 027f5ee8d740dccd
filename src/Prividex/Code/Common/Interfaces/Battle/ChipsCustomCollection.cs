using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Событие, спровоцированное сбором фишек через нестандартный способ
    /// </summary>
    public delegate void ChipsCustomCollection(List<IChipModel> collectedChipsModels);
}
