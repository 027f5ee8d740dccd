/*
 * Keeps one decimal value clamped to a range and mirrors it into a text field and three buttons.
 * Every change, whether a button click, typed text or SetValues, goes through SetCurrent.
 * SetCurrent clamps the value, redraws through Show, and raises both events only when the value
 * really changed and notify is set. Awake wires the controls and draws the starting value, so the
 * input field and both step buttons must be assigned. The maximum button may be left empty.
 */
namespace Prividex.Code.Common.UI {
    using System;
    using System.Globalization;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// A number between a minimum and a maximum, shown in an input field, with buttons that step
    /// it down and up and one that sets the maximum. Typed text is read back on end of edit.
    /// </summary>
    public class NumericStepper : MonoBehaviour {
        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private Button decreaseButton;
        [SerializeField] private Button increaseButton;
        [SerializeField] private Button maximumButton;

        /// <summary>
        /// Minimum, maximum and current are all zero until a SetValues call runs, so before then
        /// every click clamps back to 0.
        /// </summary>
        private decimal minimumValue;
        private decimal maximumValue;
        private decimal currentValue;
        /// <summary>
        /// Amount the decrease and increase buttons subtract and add; it stays one until Set stores
        /// the step it is given.
        /// </summary>
        private decimal stepValue = decimal.One;

        /// <summary>The new value as a whole number, on each change that is not made without notify.</summary>
        public event Action<int> OnValueChange;
        public event Action<decimal> OnValueChangeDecimal;

        public decimal MinimumValue => this.minimumValue;
        public decimal MaximumValue => this.maximumValue;
        public decimal CurrentValue => this.currentValue;
        public decimal StepValue => this.stepValue;

        public int GetCurrentValue() {
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2. A decimal outside the
            // int range makes the explicit conversion throw OverflowException.
            return (int)this.currentValue;
        }

        public void SetValues(decimal minValue, decimal maxValue, decimal currentValue, decimal step = 1) {
            this.Set(minValue, maxValue, currentValue, step, true);
        }

        public void SetValuesWithoutNotify(decimal minValue, decimal maxValue, decimal currentValue, decimal step = 1) {
            this.Set(minValue, maxValue, currentValue, step, false);
        }

        private void Awake() {
            // The lambdas read the fields when clicked, so a later Set changes what the buttons do
            // without rewiring them.
            this.decreaseButton.onClick.AddListener(() => this.SetCurrent(this.currentValue - this.stepValue, true));
            this.increaseButton.onClick.AddListener(() => this.SetCurrent(this.currentValue + this.stepValue, true));
            if(this.maximumButton != null) {
                this.maximumButton.onClick.AddListener(() => this.SetCurrent(this.maximumValue, true));
            }
            this.inputField.onEndEdit.AddListener(this.HandleEndEdit);
            this.Show();
        }

        private void HandleEndEdit(string text) {
            // Either decimal separator is taken; text that is not a number puts the value back.
            if(decimal.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal typed)) {
                // Typed values are clamped too: with a maximum of 50, typing 999 shows and stores
                // 50.
                this.SetCurrent(typed, true);
            } else {
                this.Show();
            }
        }

        private void Set(decimal minimum, decimal maximum, decimal current, decimal step, bool notify) {
            this.minimumValue = minimum;
            // A maximum below the minimum is raised to it: minimum 5 with maximum 3 gives the
            // range 5..5.
            this.maximumValue = Math.Max(minimum, maximum);
            this.stepValue = step;
            this.SetCurrent(current, notify);
        }

        private void SetCurrent(decimal value, bool notify) {
            value = Math.Min(Math.Max(value, this.minimumValue), this.maximumValue);
            // Compared before storing. A result that clamps to the old value, such as stepping
            // past the maximum, raises no event, but Show still rewrites the text, which also puts
            // back out-of-range typed text.
            bool changed = value != this.currentValue;
            this.currentValue = value;
            this.Show();
            if(changed && notify) {
                // The int event gets the truncated value and fires before the decimal event.
                this.OnValueChange?.Invoke(this.GetCurrentValue());
                this.OnValueChangeDecimal?.Invoke(this.currentValue);
            }
        }

        private void Show() {
            // Shows up to twelve decimals without trailing zeros and with a dot: 2.50 shows "2.5"
            // and 3 shows "3".
            this.inputField.SetTextWithoutNotify(this.currentValue.ToString("0.############", CultureInfo.InvariantCulture));
            // At the minimum, decrease is disabled; increase and maximum are disabled at the
            // maximum.
            this.decreaseButton.interactable = this.currentValue > this.minimumValue;
            this.increaseButton.interactable = this.currentValue < this.maximumValue;
            if(this.maximumButton != null) {
                this.maximumButton.interactable = this.currentValue < this.maximumValue;
            }
        }
    }
}
