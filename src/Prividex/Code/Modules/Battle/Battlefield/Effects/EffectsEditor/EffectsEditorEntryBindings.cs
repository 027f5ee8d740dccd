/*
 * Exposes the serialized button and text field of a list entry prefab as read-only properties.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor {
    internal class EffectsEditorEntryBindings : MonoBehaviour {
        [SerializeField] private Button button;
        [SerializeField] private TextMeshProUGUI textField;
     
        internal TextMeshProUGUI TextField => textField;

        internal Button Button => button;
    }
}
