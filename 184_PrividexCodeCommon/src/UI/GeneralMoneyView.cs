namespace Prividex.Code.Common.UI {
    using System.Globalization;
    using Prividex.Code.Common.Utils;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The money view the screens' prefabs hold (both IGeneralMoneyView copies and AbstractGeneralMoneyView): coins as
    /// gold, silver and copper (10000 and 100 copper), crystals, teeth and articules, each in its group. A group shows
    /// while its Show flag is on and its amount is not 0; with every amount 0 the coins show 0.
    /// </summary>
    public class GeneralMoneyView : Abstractions.UI.AbstractGeneralMoneyView, Interfaces.UI.IGeneralMoneyView, Abstractions.UI.IGeneralMoneyView {
        [SerializeField] private GameObject coinGroup;
        [SerializeField] private TextMeshProUGUI goldField;
        [SerializeField] private TextMeshProUGUI silverField;
        [SerializeField] private TextMeshProUGUI copperField;
        [SerializeField] private GameObject premiumGroup;
        [SerializeField] private TextMeshProUGUI premiumField;
        [SerializeField] private GameObject teethGroup;
        [SerializeField] private TextMeshProUGUI teethField;
        [SerializeField] private GameObject articuleGroup;
        [SerializeField] private TextMeshProUGUI articuleField;

        private bool showCoinGroup = true;
        private bool showPremiumGroup = true;
        private bool showTeethGroup = true;
        private bool showArticuleGroup = true;
        private long coins;
        private decimal crystals;
        private long teeth;
        private long articule;

        public override bool ShowCoinGroup { get => this.showCoinGroup; set { this.showCoinGroup = value; this.Show(); } }
        public override bool ShowPremiumGroup { get => this.showPremiumGroup; set { this.showPremiumGroup = value; this.Show(); } }
        public override bool ShowTeethGroup { get => this.showTeethGroup; set { this.showTeethGroup = value; this.Show(); } }
        public override bool ShowArticuleGroup { get => this.showArticuleGroup; set { this.showArticuleGroup = value; this.Show(); } }

        public override void UpdateFromValues(long coins, decimal crystals, long teeth, long articule) {
            this.coins = coins;
            this.crystals = crystals;
            this.teeth = teeth;
            this.articule = articule;
            this.Show();
        }

        private void Show() {
            MoneyAndCoinsInterconverter.ConvertMoneyToCoins(this.coins, out int gold, out int silver, out int copper);
            this.goldField.text = gold.ToString();
            this.silverField.text = silver.ToString();
            this.copperField.text = copper.ToString();
            this.premiumField.text = this.crystals.ToString("0.##", CultureInfo.InvariantCulture);
            this.teethField.text = this.teeth.ToString();
            this.articuleField.text = this.articule.ToString();
            bool none = this.coins == 0 && this.crystals == 0 && this.teeth == 0 && this.articule == 0;
            this.coinGroup.SetActive(this.showCoinGroup && (this.coins != 0 || none));
            this.premiumGroup.SetActive(this.showPremiumGroup && this.crystals != 0);
            this.teethGroup.SetActive(this.showTeethGroup && this.teeth != 0);
            this.articuleGroup.SetActive(this.showArticuleGroup && this.articule != 0);
        }
    }
}
