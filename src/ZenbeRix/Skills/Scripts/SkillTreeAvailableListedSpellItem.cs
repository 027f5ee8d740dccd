/*
 * Holds inspector-assigned references to a listed spell's item component and its TextMeshPro
 * title, and exposes both read-only.
 */
using TMPro;
using UnityEngine;

namespace ZenbeRix.Skills.Scripts
{
    public class SkillTreeAvailableListedSpellItem : MonoBehaviour
    {
        [SerializeField]
        private SkillsTreeAvailableSpellItem _spell;
        [SerializeField]
        private TextMeshProUGUI _title;

        public SkillsTreeAvailableSpellItem Spell => _spell;
        public TextMeshProUGUI Title => _title;
    }
}
