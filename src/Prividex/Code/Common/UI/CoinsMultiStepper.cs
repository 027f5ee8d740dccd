namespace Prividex.Code.Common.UI {
    using System;
    using UnityEngine;

    /// <summary>
    /// A coin amount, counted in copper, entered as gold, silver and copper on three steppers (100 copper a silver,
    /// 10000 a gold), kept between a minimum and a maximum.
    /// </summary>
    public class CoinsMultiStepper : MonoBehaviour {
        [SerializeField] private NumericStepper goldStepper;
        [SerializeField] private NumericStepper silverStepper;
        [SerializeField] private NumericStepper copperStepper;

        private long minimumValue;
        private long maximumValue = long.MaxValue;
        private long currentValue;

        /// <summary>The new amount in copper, on each change that is not made without notify.</summary>
        public event Action<long> OnValueChange;

        public long GetCurrentValue() {
            return this.currentValue;
        }

        public void SetValuesWithoutNotify(long minValue, long maxValue, long currentValue) {
            this.minimumValue = minValue;
            this.maximumValue = Math.Max(minValue, maxValue);
            this.SetCurrent(currentValue, false);
        }

        private void Awake() {
            foreach(NumericStepper stepper in new[] { this.goldStepper, this.silverStepper, this.copperStepper }) {
                stepper.OnValueChangeDecimal += _ => this.SetCurrent(
                    (long)this.goldStepper.CurrentValue * 10000 + (long)this.silverStepper.CurrentValue * 100 + (long)this.copperStepper.CurrentValue, true);
            }
            this.Show();
        }

        private void SetCurrent(long value, bool notify) {
            value = Math.Min(Math.Max(value, this.minimumValue), this.maximumValue);
            bool changed = value != this.currentValue;
            this.currentValue = value;
            this.Show();
            if(changed && notify) {
                this.OnValueChange?.Invoke(this.currentValue);
            }
        }

        private void Show() {
            this.goldStepper.SetValuesWithoutNotify(0, this.maximumValue / 10000, this.currentValue / 10000);
            this.silverStepper.SetValuesWithoutNotify(0, 99, this.currentValue / 100 % 100);
            this.copperStepper.SetValuesWithoutNotify(0, 99, this.currentValue % 100);
        }
    }
}
