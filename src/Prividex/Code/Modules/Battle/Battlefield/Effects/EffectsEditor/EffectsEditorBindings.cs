/*
 * Only holds references. Every field is internal so that editor code in the same assembly reads
 * the controls directly. Nothing here adds listeners or checks that a field was assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor {
    /// <summary>
    /// The editor screen's controls, set in the inspector: the collections and effects lists, the
    /// selected collection's and effect's fields, the two battlefield prefabs to preview on, and
    /// the save button with its progress message and failure window.
    /// </summary>
    internal class EffectsEditorBindings : MonoBehaviour {
        /// <summary>
        /// Each list line is made from this prefab. AbstractEntryCompound reads
        /// EffectsEditorEntryBindings from its own object in Awake, so the prefab needs that
        /// component.
        /// </summary>
        [SerializeField] internal GameObject entryPrefab;
        /// <summary>
        /// The collection and effect lines go under these two objects.
        /// </summary>
        [SerializeField] internal GameObject collectionEntriesContainer;
        [SerializeField] internal GameObject effectEntriesContainer;
        [SerializeField] internal GameObject humanFieldPrefab;
        [SerializeField] internal GameObject dwarfFieldPrefab;

        /// <summary>
        /// Controls for the selected collection: a filter for the list, the name and articule
        /// inputs, and buttons to add or remove collections and effects.
        /// </summary>
        [SerializeField] internal TMP_InputField collectionFilterInput;
        [SerializeField] internal TMP_InputField collectionNameInput;
        [SerializeField] internal TMP_InputField collectionArticuleInput;
        [SerializeField] internal Button addCollectionButton;
        [SerializeField] internal Button removeCollectionButton;
        [SerializeField] internal Button addEffectButton;
        [SerializeField] internal Button removeEffectButton;

        /// <summary>
        /// Controls for the selected effect, with the toggles in pairs: human and dwarf, player and
        /// opponent, over and under layer.
        /// </summary>
        [SerializeField] internal TMP_InputField effectTitleInput;
        [SerializeField] internal TMP_InputField effectFilenameInput;
        [SerializeField] internal Toggle manyFramesModeToggle;
        [SerializeField] internal Toggle showAlwaysToggle;
        [SerializeField] internal Toggle humanToggle;
        [SerializeField] internal Toggle dwarfToggle;
        [SerializeField] internal Toggle playerToggle;
        [SerializeField] internal Toggle opponentToggle;
        [SerializeField] internal Toggle overLayerToggle;
        [SerializeField] internal Toggle underLayerToggle;
        [SerializeField] internal Button changeFieldRaceButton;
        /// <summary>
        /// The x, y, sx, sy, r and speed values arrive as text, so the code reading them has to
        /// parse them.
        /// </summary>
        [SerializeField] internal TMP_InputField xInput;
        [SerializeField] internal TMP_InputField yInput;
        [SerializeField] internal TMP_InputField sxInput;
        [SerializeField] internal TMP_InputField syInput;
        [SerializeField] internal TMP_InputField rInput;
        [SerializeField] internal TMP_InputField speedInput;

        /// <summary>
        /// The save button, then the progress message and the failure window. That window holds the
        /// failure text in an input field with a copy button and a close button.
        /// </summary>
        [SerializeField] internal Button saveButton;
        [SerializeField] internal GameObject savingMessage;
        [SerializeField] internal GameObject saveFailWindow;
        [SerializeField] internal TMP_InputField saveFailInput;
        [SerializeField] internal Button saveFailCopyButton;
        [SerializeField] internal Button saveFailCloseButton;
    }
}
