/*
 * Inspector references for the gift form: a root to show or hide, text inputs for the recipient's
 * nickname and for notes, a group wrapping the gift choice, an item dropdown and a commit button.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms {
    using com.rensavik.Unity.UI.Dropdown;
    using Common.UI.Dropdowns.ItemAndText;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

#pragma warning disable 0649
    /// <summary>
    /// The fields are set through Unity serialization, so the 0649 "never assigned" warning is
    /// suppressed around the class.
    /// </summary>
    internal class GiftAnItemBindings : MonoBehaviour {
        [SerializeField]
        private GameObject uiRoot;
        internal GameObject UiRoot => uiRoot;

        [SerializeField]
        private TMP_InputField nicknameInput;
        internal TMP_InputField NicknameInput => nicknameInput;

        [SerializeField]
        private GameObject giftSelectionGroup;
        internal GameObject GiftSelectionGroup => giftSelectionGroup;

        [SerializeField]
        private ItemAndTextDropdown itemAndTextDropdown;
        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;

        [SerializeField]
        private TMP_InputField notesInput;
        internal TMP_InputField NotesInput => notesInput;

        [SerializeField]
        private Button commitButton;
        internal Button CommitButton => commitButton;
    }
#pragma warning restore 0649
}
