/*
 * Shows one stat line of an item. SetTexts fills the text field's own placeholder template, and
 * SetImprovement shows an improvement value with grade images only for a positive integer.
 * SetAbilityId toggles the button, and a click raises OnTrigger. Both text methods copy the
 * field's initial text as a template on their first call and substitute from that copy afterwards.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoStatView : MonoBehaviour
    {
        [SerializeField] private GameObject background;
        [SerializeField] private TextMeshProUGUI textField;

        [SerializeField] private GameObject improvementRoot;
        [SerializeField] private TextMeshProUGUI improvementValueField;

        [SerializeField] private Button button;
        [SerializeField] private GameObject buttonRoot;

        [SerializeField] private List<GameObject> imageObjectsByGrade;

        private string improvementValueFormat;

        private string textFormat;

        internal event Action OnTrigger;

        private void Start()
        {
            // Subscribed in Start, so the button does nothing until the component's first enabled
            // frame.
            button.onClick.AddListener(() => { OnTrigger?.Invoke(); });
        }

        internal void SetBackgroundVisibility(bool visible)
        {
            background.SetActive(visible);
        }

        internal void SetTexts(string labelText, string valueText)
        {
            // The first call captures the field's current text as the template; later calls
            // restart from it. With template "%LABEL%: %VALUE%", labels "Strength" and "12" give
            // "Strength: 12".
            textFormat ??= textField.text;
            
            textField.text = textFormat;
            
            textField.text = textField.text.Replace("%LABEL%", labelText);
            textField.text = textField.text.Replace("%VALUE%", valueText);
        }

        internal void SetImprovement(List<int> improvementPicturesListing, string valueString)
        {
            // The value must parse as a positive int: "3" shows the row, while "0", "-2", "abc" or
            // an empty string hide it.
            if (!string.IsNullOrWhiteSpace(valueString) && int.TryParse(valueString, out var value) && value > 0)
            {
                improvementRoot.SetActive(true);

                improvementValueFormat ??= improvementValueField.text;
                imageObjectsByGrade.ForEach(imageObject =>
                {
                    if (imageObject != null)
                    {
                        imageObject.SetActive(false);
                    }
                });

                // Every grade image is hidden first, then only the listed indices are shown. Each
                // index must be within imageObjectsByGrade and point at a non-null entry.
                improvementPicturesListing.ForEach(i => imageObjectsByGrade[i].SetActive(true));
                // The original string, not the parsed number, is substituted: a template "+%1"
                // with "3" becomes "+3".
                improvementValueField.text = improvementValueFormat.Replace("%1", valueString);
            }
            else
            {
                improvementRoot.SetActive(false);
            }
        }

        internal void SetAbilityId(long abilityId) {
            // An abilityId of 0 hides the button root; any other value shows it.
            buttonRoot.SetActive(abilityId != 0);
        }
    }
}
