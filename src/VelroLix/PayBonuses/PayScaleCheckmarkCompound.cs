/*
 * Shows one scale step: the mark image's GameObject is active only when isChecked, and the caption
 * shows value as integer text, for example 1500 as "1500".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.PayBonuses {
    class PayScaleCheckmarkCompound : MonoBehaviour {
        [SerializeField] private Image _mark;
        [SerializeField] private TextMeshProUGUI _caption;

        internal void SetModel(bool isChecked, int value) {
            _mark.gameObject.SetActive(isChecked);
            _caption.text = value.ToString();
        }
    }
}
