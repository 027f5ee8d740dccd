/*
 * Holds the scene references of the improve-item form; ImproveItemCompound gets this component
 * from the opened instance, hides UiRoot while loading, fills the dropdown, and adds its commit
 * listener.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    using Common.UI.Dropdowns.ItemAndText;
    using UnityEngine;
    using UnityEngine.UI;

    internal class ImproveItemBindings : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiRoot;

        [SerializeField]
        private ItemAndTextDropdown itemAndTextDropdown;

        [SerializeField]
        private Button commitButton;

        internal GameObject UiRoot => uiRoot;

        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;

        internal Button CommitButton => commitButton;
    }
}
