/*
 * Holds the scene references for the marriage form and exposes them read-only: its root object,
 * commit button, first-nickname label, second-nickname and wish inputs, and item dropdown.
 * MarriageInstance drives all behavior through these getters.
 */
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Marriage
{
    internal class MarriageBindings : MonoBehaviour
    {
        [SerializeField] private GameObject visualRoot;
        [SerializeField] private Button commitButton;
        /// <summary>
        /// This is a plain text label, not an input: MarriageInstance writes the target nick into
        /// it and reads it back on commit.
        /// </summary>
        [SerializeField] private TMP_Text nickname1Field;
        [SerializeField] private TMP_InputField nickname2InputField;
        [SerializeField] private TMP_InputField wishField;
        [SerializeField] private ItemAndTextDropdown itemAndTextDropdown;
        
        internal GameObject VisualRoot => visualRoot;
        internal Button CommitButton => commitButton;
        internal TMP_Text Nickname1Field => nickname1Field;
        internal TMP_InputField Nickname2InputField => nickname2InputField;
        internal TMP_InputField WishField => wishField;
        internal ItemAndTextDropdown ItemAndTextDropdown => itemAndTextDropdown;
    }
}
