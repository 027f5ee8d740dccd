/*
 * Shows an item brief's text in the colour parsed from its ArticuleColor string, and turns clicks
 * on the attached button into the OnTrigger event.
 */
using Prividex.Code.Common.Data.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ClickableItemName : MonoBehaviour
    {
        internal event System.Action OnTrigger;
        
        [SerializeField] private TextMeshProUGUI textField;
        [SerializeField] private Button button;

        public void Setup(IItemBrief itemBrief)
        {
            ColorUtility.TryParseHtmlString(itemBrief.ArticuleColor, out var color);
            textField.color = color;
            textField.text = itemBrief.Text;
            // The lambda reads OnTrigger at click time, so handlers subscribed after Setup still
            // run, and a click with no subscribers does nothing.
            button.onClick.AddListener(() =>
            {
                OnTrigger?.Invoke();
            });
        }
    }
}
