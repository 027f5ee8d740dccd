/*
 * Shows an item's text in its parsed colour and turns clicks on the attached button into the
 * OnTrigger event.
 */
using System;
using Prividex.Code.Common.Data.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.Common {
    public class ClickableItemName : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI textField;
        [SerializeField]
        private Button button;

        public event Action OnTrigger;

        public void Setup(IItemBrief itemBrief) {
            ColorUtility.TryParseHtmlString(itemBrief.ArticuleColor, out var color);
            this.textField.color = color;
            this.textField.text = itemBrief.Text;
            // The lambda reads OnTrigger only when the button is clicked, so handlers subscribed
            // after Setup are still called.
            this.button.onClick.AddListener(()=> { OnTrigger?.Invoke(); });
        }
    }
}
