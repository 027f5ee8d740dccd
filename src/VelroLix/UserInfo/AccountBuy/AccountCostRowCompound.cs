/*
 * Acts as one radio-style price option. The user cannot switch the toggle off; switching it on
 * reports this row's index to the parent AccountCompound, which turns the other rows off through
 * SetIsOff.
 */
using com.rensavik.Unity.Converged;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.UserInfo.AccountBuy
{
    public class AccountCostRowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private Toggle _toggle;

        [SerializeField] private TextMeshProUGUI _text1;
        [SerializeField] private Image _artImage;
        [SerializeField] private TextMeshProUGUI _text2;

        [SerializeField] private AccountCompound _account;

        private int _costIndex;

        internal void SetModel(CostInfo costInfo, int costIndex) {
            _costIndex = costIndex;

            _text1.text = $"{costInfo.Text} <sprite=9>/  <sprite=10> {costInfo.Val}";

            // Clearing first stops repeated SetModel calls from stacking listeners.
            _toggle.onValueChanged.RemoveAllListeners();
            _toggle.onValueChanged.AddListener(onToggle);
        }

        private void onToggle(bool value) {
            // A user switching off is undone. The listener is detached while isOn is restored, so
            // the restore does not re-enter onToggle.
            if (!value) {
                _toggle.onValueChanged.RemoveAllListeners();
                _toggle.isOn = true;
                _toggle.onValueChanged.AddListener(onToggle);
                return;
            }

            _account.OnToggle(_costIndex);
        }

        /// <summary>
        /// Switches off silently with the same detach, set and reattach pattern, so the parent is
        /// not notified back.
        /// </summary>
        internal void SetIsOff() {
            _toggle.onValueChanged.RemoveAllListeners();
            _toggle.isOn = false;
            _toggle.onValueChanged.AddListener(onToggle);
        }
    }
}
