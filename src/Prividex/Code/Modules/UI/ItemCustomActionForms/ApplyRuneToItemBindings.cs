/*
 * Holds Inspector-assigned references for the rune application form (its root, item dropdown and
 * commit button) and exposes them read-only to ApplyRuneToItemCompound.
 */
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class ApplyRuneToItemBindings: MonoBehaviour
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
