/*
 * Shows one profession's title and value in a text field and, when a description exists, writes it
 * into the hint on a separate object. Setup replaces [r1] and [r2] in the field's current text, so
 * only the first call fills them; after that the placeholders are gone.
 */
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using UnityEngine;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
    internal class CraftTabExtensions : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI titleField;
        [SerializeField]
        private GameObject hintInvokerGameObject;

        internal ProfessionData Data { get; private set; }
        internal ISimpleHintInvoker HintInvoker
        {
            // GetComponent runs on every access; nothing is cached.
            get { return hintInvokerGameObject.GetComponent<ISimpleHintInvoker>(); }
        }

        internal void Setup(ProfessionData data)
        {
            Data = data;
            titleField.text = titleField.text
                .Replace("[r1]", data.Title)
                .Replace("[r2]", data.Value.ToString());

            // Empty or whitespace-only descriptions leave the hint's existing text as it is.
            if (string.IsNullOrWhiteSpace(data.Description) == false)
            {
                HintInvoker.GetModel().Text = data.Description;
            }
        }
    }
}
