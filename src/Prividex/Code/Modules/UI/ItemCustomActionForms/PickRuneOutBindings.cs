/*
 * Holds the inspector-assigned references for the rune removal form and exposes them read-only to
 * PickRuneOutCompound.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class PickRuneOutBindings : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private ItemAndTextDropdown itemAndTextDropdown;
        [SerializeField] private GameObject runeDisplayRoot;
        [SerializeField] private TextMeshProUGUI runeName;
        [SerializeField] private GameObject itemGameObject;
        [SerializeField] private Button commitButton;

        internal GameObject UiRoot => uiRoot;
        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;
        internal GameObject RuneDisplayRoot => runeDisplayRoot;
        internal TextMeshProUGUI RuneName => runeName;
        /// <summary>
        /// Looks up the IItem component on every access, and Unity returns null if the object has
        /// none, so the rune item display depends on that component being present.
        /// </summary>
        internal IItem Item => itemGameObject.GetComponent<IItem>();
        internal Button CommitButton => commitButton;
    }
}
