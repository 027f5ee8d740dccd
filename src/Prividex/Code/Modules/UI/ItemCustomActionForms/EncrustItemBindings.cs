/*
 * Inspector references for the encrust form: a root hidden until items load, the item dropdown,
 * the commit button, and the parts used to build slot radios at runtime.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms {
    using com.rensavik.Unity.UI.Dropdown;
    using Common.UI.Dropdowns.ItemAndText;
    using UnityEngine;
    using UnityEngine.UI;

#pragma warning disable 0649
    internal class EncrustItemBindings : MonoBehaviour {
        [SerializeField]
        private GameObject uiRoot;
        internal GameObject UiRoot => uiRoot;

        [SerializeField]
        private ItemAndTextDropdown itemAndTextDropdown;
        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;

        [SerializeField]
        private ToggleGroup toggleGroup;
        internal ToggleGroup ToggleGroup => toggleGroup;

        /// <summary>
        /// Cloned once per encrustation slot into TogglesContainer and joined to ToggleGroup; its
        /// object needs a ToggleBindings component with a Label.
        /// </summary>
        [SerializeField]
        private Toggle togglePrefab;
        internal Toggle TogglePrefab => togglePrefab;

        [SerializeField]
        private GameObject togglesContainer;
        internal GameObject TogglesContainer => togglesContainer;

        [SerializeField]
        private Button commitButton;
        internal Button CommitButton => commitButton;
    }
#pragma warning restore 0649
}
