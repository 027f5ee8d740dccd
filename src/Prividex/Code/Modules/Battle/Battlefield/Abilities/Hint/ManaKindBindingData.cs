/*
 * Pairs a mana kind's requirement row with the text field that shows its point count.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities.Hint {
    internal class ManaKindBindingData {
        internal GameObject RequirementGroup { get; set; }
        internal TextMeshProUGUI RequirementValueField { get; set; }
    }
}
