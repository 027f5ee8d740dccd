/*
 * Fills one stat row of the hint: its label, value, background visibility and an optional
 * improvement part with grade images. The simple setters write straight to their fields.
 * SetImprovement decides whether the improvement part appears at all and formats its value from a
 * template read from the text field the first time it is needed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemHints
{
    internal class ItemHintStatView : MonoBehaviour
    {
        [SerializeField] private GameObject background;
        [SerializeField] private TextMeshProUGUI label;
        [SerializeField] private TextMeshProUGUI valueField;
        [SerializeField] private GameObject improvementRoot;
        [SerializeField] private TextMeshProUGUI improvementValueField;
        [SerializeField] private List<GameObject> imageObjectsByGrade;

        private string improvementValueFormat;

        internal void SetBackgroundVisibility(bool visible)
        {
            background.SetActive(visible);
        }

        internal void SetLabel(string labelText)
        {
            label.text = labelText;
        }
        
        internal void SetValue(string value)
        {
            valueField.text = value;
        }

        internal void SetImprovement(List<int> improvementPicturesListing, string valueString)
        {
            // Shows the improvement only for a positive integer string: "3" shows it, while "0",
            // "-2", "" or "abc" hide the whole improvement part.
            if (!string.IsNullOrWhiteSpace(valueString) && int.TryParse(valueString, out var value) && value > 0)
            {
                improvementRoot.SetActive(true);

                // The template is the field's initial inspector text, read once, because later
                // calls overwrite that text and would lose the %1 placeholder. With a template of
                // "+%1" and a value of "3", the field shows "+3".
                if (improvementValueFormat == null)
                {
                    improvementValueFormat = improvementValueField.text;
                }

                // Every grade image is hidden first, skipping empty list slots, so only the grades
                // in the current listing stay visible.
                imageObjectsByGrade.ForEach(imageObject =>
                {
                    if (imageObject != null)
                    {
                        imageObject.SetActive(false);
                    }
                });
                // Each listed number is used as an index into imageObjectsByGrade. Unlike the
                // hiding loop above, there is no null check here, so every index must be inside
                // the list and point at a non-null entry.
                improvementPicturesListing.ForEach(i => imageObjectsByGrade[i].SetActive(true));
                improvementValueField.text = improvementValueFormat.Replace("%1", valueString);
            }
            else
            {
                improvementRoot.SetActive(false);
            }
        }
    }
}
