/*
 * Shows a single line of explanatory text by writing the given string into a serialized
 * TextMeshPro text field.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoForbiddenReasonView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI reasonTextField;

        internal void SetText(string text)
        {
            reasonTextField.text = text;
        }
    }
}
