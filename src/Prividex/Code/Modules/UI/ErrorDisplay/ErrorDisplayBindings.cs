/*
 * Exposes two TextMeshPro fields set in the Inspector, the message text and the button label, as
 * read-only properties for the rest of the assembly.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ErrorDisplay
{
    internal class ErrorDisplayBindings : MonoBehaviour
    {
        internal TextMeshProUGUI MessageTextField => messageTextField;
        internal TextMeshProUGUI ButtonLabel => buttonLabel;

        [SerializeField] private TextMeshProUGUI messageTextField;
        [SerializeField] private TextMeshProUGUI buttonLabel;
    }
}
