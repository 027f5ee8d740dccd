/*
 * On pointer down, builds clipboard text from a list of label and value pairs, one pair per line,
 * and copies it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenbeRix.Common.Scripts
{
    public class MailCopyButtonController : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField] private List<TextValuePair> textsToCopy;

        public void AddTextFields(params TextValuePair[] fields)
        {
            foreach (var field in fields)
            {
                textsToCopy.Add(field);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            var sb = new StringBuilder();
            textsToCopy.ForEach(t =>
            {
                // A null or empty label is skipped, so its value starts the line with no leading
                // space.
                if (t.Label != null && !string.IsNullOrEmpty(t.Label.text))
                {
                    sb.Append(t.Label.text.Trim());
                    sb.Append(" ");
                }

                // Each value ends its line, so a pair with an empty value adds no newline and the
                // next label continues the same line. For example, ("Name:", "Ann") and ("Id:",
                // "7") give "Name: Ann\nId: 7\n".
                if (t.Value != null && !string.IsNullOrEmpty(t.Value.text))
                {
                    sb.Append(t.Value.text.Trim());
                    sb.Append('\n');
                }
            });

            Clipboard.Copy(sb.ToString());
        }
    }

    /// <summary>
    /// Serializable so the list of pairs can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class TextValuePair
    {
        public TMPro.TextMeshProUGUI Label;
        public TMPro.TextMeshProUGUI Value;
    }
}
