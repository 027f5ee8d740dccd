/*
 * Stores a tab's color entry and writes its ColorText into the %color% placeholder of the tab
 * title.
 */
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent
{
    internal class DrillTabExtension : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleField;

        internal ColorData Data { get; private set; }

        internal void Setup(ColorData data)
        {
            // The replacement works on the current text, so only the first Setup finds the
            // placeholder.
            titleField.text = titleField.text.Replace("%color%", data.ColorText);
            Data = data;
        }
    }
}
