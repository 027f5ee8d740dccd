/*
 * Holds serialized references of the disenchant form's prefab (its root, an item-and-text
 * dropdown, a commit button and a message text field) and exposes each through a read-only
 * internal property.
 */
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class DisenchantItemBindings : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private ItemAndTextDropdown itemAndTextDropdown;
        
        [SerializeField]
        private Button commitButton;

        [SerializeField]
        private TextMeshProUGUI messageField;
        
        internal GameObject UiRoot => uiRoot;

        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;

        internal Button CommitButton => commitButton;

        internal TextMeshProUGUI MessageField => messageField;
    }
}
