/*
 * On pointer down, joins the text of each listed TextMeshPro field, in list order, into one string
 * and puts it on the clipboard.
 */
using System.Collections.Generic;
using System.Text;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenbeRix.Common.Scripts
{
    public class CopyButtonController : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private List<TMPro.TextMeshProUGUI> textsToCopy;

        public void AddTextFields(params TMPro.TextMeshProUGUI[] fields)
        {
            foreach (var field in fields)
            {
                textsToCopy.Add(field);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            var sb = new StringBuilder();
            // Each text is trimmed before it is appended, but the space check uses the untrimmed
            // text. Fields "Ann " and "Lee" give "Ann Lee ", and a field holding only whitespace
            // adds just a space.
            textsToCopy.ForEach(t =>
            {
                sb.Append(t.text.Trim());
                if (!string.IsNullOrEmpty(t.text))
                    sb.Append(" ");
            });

            Clipboard.Copy(sb.ToString());
        }
    }
}
