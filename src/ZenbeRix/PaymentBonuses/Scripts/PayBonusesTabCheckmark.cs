/*
 * A write-only view of one bonus threshold marker: IsChecked toggles the check icon's Image
 * component, and Value prints the threshold number into the label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesTabCheckmark : MonoBehaviour
    {
        [SerializeField]
        private Image _checkIcon;

        public bool IsChecked
        {
            set => _checkIcon.enabled = value;
        }
        
        [SerializeField]
        private TextMeshProUGUI _label;

        public int Value
        {
            set => _label.text = value.ToString();
        }
    }
}
