/*
 * Holds the inspector references for the enchant form: a root kept hidden until items load, the
 * item dropdown and the commit button.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms {
    using com.rensavik.Unity.UI.Dropdown;
    using Common.UI.Dropdowns.ItemAndText;
    using UnityEngine;
    using UnityEngine.UI;

#pragma warning disable 0649
    internal class EnchantItemBindings : MonoBehaviour {
        /// <summary>
        /// These fields are assigned by Unity serialization, hence the suppressed 0649 warning.
        /// </summary>
        [SerializeField]
        private GameObject uiRoot;
        internal GameObject UiRoot => uiRoot;

        [SerializeField]
        private ItemAndTextDropdown itemAndTextDropdown;
        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;

        [SerializeField]
        private Button commitButton;
        internal Button CommitButton => commitButton;
    }
#pragma warning restore 0649
}
