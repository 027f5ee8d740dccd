/*
 * Shows one ingredient row and raises OnTrigger when its button is clicked. Its localized text is
 * a template with %COLOR%, %TITLE% and %VAL% placeholders. Setup can fill the template only after
 * OnLocalizationDone has saved it. Calls made earlier are stored and replayed at that point.
 */
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoIngredientView : MonoBehaviour, ILocalizationDoneResponder
    {
        [SerializeField]
        private GameObject background;
        [SerializeField]
        private TextMeshProUGUI textField;
        [SerializeField]
        private Button button;

        private string textFormat;

        private bool isLocalizationDone;
        /// <summary>
        /// Holds the arguments of the latest Setup made before localization finished; each early
        /// call replaces the one before it.
        /// </summary>
        private Pending pending;

        internal event Action OnTrigger;

        private class Pending
        {
            internal string ColorString;
            internal string LabelText;
            internal string ValueText;
        }

        internal void SetBackgroundVisibility(bool visible)
        {
            background.SetActive(visible);
        }

        private void Start()
        {
            button.onClick.AddListener(()=> {
                OnTrigger?.Invoke();
            });
        }

        public void OnLocalizationDone()
        {
            isLocalizationDone = true;
            // The field's localized text is taken as the template while its placeholders are still
            // in place.
            textFormat = textField.text;
            if (pending != null)
            {
                Setup(pending.ColorString, pending.LabelText, pending.ValueText);
            }
        }
        
        internal void Setup(string colorString, string labelText, string valueText)
        {
            if (!isLocalizationDone)
            {
                pending = new Pending
                {
                    ColorString = colorString,
                    LabelText = labelText,
                    ValueText = valueText
                };
                return;
            }
            
            // Example: the template "%TITLE%: %VAL%" with the label "Iron" and the value "3" gives
            // "Iron: 3", and a placeholder missing from the template is skipped.
            textField.text = textFormat.Replace("%COLOR%", colorString).Replace("%TITLE%", labelText)
                .Replace("%VAL%", valueText);
        }
    }
}
