/*
 * Holds the serialized references of the rune-removal form's prefab and exposes them read-only to
 * form code.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class DestroyItemRuneBindings : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private ItemAndTextDropdown itemAndTextDropdown;

        [SerializeField]
        private GameObject runeDisplayRoot;
        [SerializeField]
        private TextMeshProUGUI runeName;
        
        [SerializeField]
        private GameObject itemGameObject;

        [SerializeField]
        private Button commitButton;

        internal GameObject UiRoot => uiRoot;

        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;

        internal GameObject RuneDisplayRoot => runeDisplayRoot;

        internal TextMeshProUGUI RuneName => runeName;
        /// <summary>
        /// Looked up with GetComponent on every read rather than cached; yields null if
        /// itemGameObject carries no IItem.
        /// </summary>
        internal IItem Item => itemGameObject.GetComponent<IItem>();

        internal Button CommitButton => commitButton;
    }
}
