/*
 * Holds the scene references of a two-dropdown form: one dropdown for the item and one for the
 * gem. It also exposes the root object and the commit button through read-only internal
 * properties, for whatever opens the form to fill and wire.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    using Common.UI.Dropdowns.ItemAndText;
    using UnityEngine;
    using UnityEngine.UI;

    internal class PickGemOutBindings : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiRoot;

        [SerializeField]
        private ItemAndTextDropdown itemDropdown;

        [SerializeField]
        private ItemAndTextDropdown gemDropdown;

        [SerializeField]
        private Button commitButton;

        internal GameObject UiRoot => uiRoot;

        internal ItemAndTextDropdown ItemDropdown => itemDropdown;

        internal ItemAndTextDropdown GemDropdown => gemDropdown;

        internal Button CommitButton => commitButton;
    }
}
