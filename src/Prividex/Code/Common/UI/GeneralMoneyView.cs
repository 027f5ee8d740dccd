/*
 * Writes each amount as text into its field and shows or hides each currency's group object; the
 * fields and groups are assigned in the inspector.
 */
using Prividex.Code.Common.Abstractions.UI;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Common.UI
{
    /// <summary>
    /// Shows an amount in each currency (coins, crystals, teeth, articules), each in its group, which can be hidden.
    /// Both copies of the money view contract ask for it.
    /// </summary>
    public class GeneralMoneyView : AbstractGeneralMoneyView, IGeneralMoneyView, Interfaces.UI.IGeneralMoneyView
    {
        [SerializeField] private GameObject coinGroup;
        [SerializeField] private TextMeshProUGUI coinField;
        [SerializeField] private GameObject premiumGroup;
        [SerializeField] private TextMeshProUGUI premiumField;
        [SerializeField] private GameObject teethGroup;
        [SerializeField] private TextMeshProUGUI teethField;
        [SerializeField] private GameObject articuleGroup;
        [SerializeField] private TextMeshProUGUI articuleField;

        public override void UpdateFromValues(long coins, decimal crystals, long teeth, long articule)
        {
            coinField.text = coins.ToString();
            // Crystals get at most two decimals and a dot whatever the user's culture, e.g. 12.5
            // shows "12.5", 3.456 shows "3.46" and 7 shows "7".
            premiumField.text = crystals.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            teethField.text = teeth.ToString();
            articuleField.text = articule.ToString();
        }

        /// <summary>
        /// The getters read the group's own active flag, so a group can report shown while a hidden
        /// parent keeps it off screen.
        /// </summary>
        public override bool ShowCoinGroup { get => coinGroup.activeSelf; set => coinGroup.SetActive(value); }
        public override bool ShowPremiumGroup { get => premiumGroup.activeSelf; set => premiumGroup.SetActive(value); }
        public override bool ShowTeethGroup { get => teethGroup.activeSelf; set => teethGroup.SetActive(value); }
        public override bool ShowArticuleGroup { get => articuleGroup.activeSelf; set => articuleGroup.SetActive(value); }
    }
}
