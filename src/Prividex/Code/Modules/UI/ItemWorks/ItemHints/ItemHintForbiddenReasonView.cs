/*
 * Holds one forbidden-reason entry and exposes only the assignment of its label text.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    internal class ItemHintForbiddenReasonView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI reasonTextField;

        internal void SetText(string text)
        {
            reasonTextField.text = text;
        }
    }
}
