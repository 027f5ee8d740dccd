/*
 * Holds the currency-choice window's inspector-assigned widgets and exposes each one through a
 * read-only property, so the controller can set texts, read toggle states and wire buttons while
 * the fields themselves stay private. The class has no logic: every property returns its
 * serialized field as is, so what each one refers to depends wholly on what was assigned in the
 * inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.ChoiceCurrency.Scripts
{
    public class ChoiceCurrencyWindowBindings : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _title;

        /// <summary>
        /// The controller reads these three toggles in the order coins, premium, art, and the first
        /// one found on becomes the choice index 0, 1 or 2.
        /// </summary>
        [SerializeField]
        private Toggle _coinsCheckbox;

        [SerializeField]
        private Toggle _premiumCheckbox;
        
        [SerializeField]
        private Toggle _artCheckbox;
        
        /// <summary>
        /// The controller fills these value texts from the amounts passed to its Set method.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _coinsValue;

        [SerializeField]
        private TextMeshProUGUI _premiumValue;
        
        [SerializeField]
        private TextMeshProUGUI _artValue;
        
        [SerializeField]
        private TextMeshProUGUI _coinsLabel;

        [SerializeField]
        private TextMeshProUGUI _premiumLabel;
        
        [SerializeField]
        private TextMeshProUGUI _artLabel;
        
        /// <summary>
        /// Each group is shown or hidden together with its delimiter, depending on whether its
        /// amount is above zero; the art group has no delimiter.
        /// </summary>
        [SerializeField]
        private GameObject _coinsGroup;

        [SerializeField]
        private GameObject _coinsGroupDelimeter;
        
        [SerializeField]
        private GameObject _premiumGroup;

        [SerializeField]
        private GameObject _premiumGroupDelimeter;
        
        [SerializeField]
        private GameObject _artGroup;

        /// <summary>
        /// The controller adds the click listeners for both buttons in its Start method.
        /// </summary>
        [SerializeField]
        private Button _yesButton;

        [SerializeField]
        private Button _noButton;
        
        [SerializeField]
        private TextMeshProUGUI _yesButtonLabel;

        [SerializeField]
        private TextMeshProUGUI _noButtonLabel;
        
        public TextMeshProUGUI Title => _title;
        public Toggle CoinsCheckbox => _coinsCheckbox;
        public Toggle PremiumCheckbox => _premiumCheckbox;
        public Toggle ArtCheckbox => _artCheckbox;
        public TextMeshProUGUI CoinsValue => _coinsValue;
        public TextMeshProUGUI PremiumValue => _premiumValue;
        public TextMeshProUGUI ArtValue => _artValue;
        public TextMeshProUGUI CoinsLabel => _coinsLabel;
        public TextMeshProUGUI PremiumLabel => _premiumLabel;
        public TextMeshProUGUI ArtLabel => _artLabel;
        public GameObject CoinsGroup => _coinsGroup;
        public GameObject CoinsGroupDelimeter => _coinsGroupDelimeter;
        public GameObject PremiumGroup => _premiumGroup;
        public GameObject PremiumGroupDelimeter => _premiumGroupDelimeter;
        public GameObject ArtGroup => _artGroup;
        public Button YesButton => _yesButton;
        public Button NoButton => _noButton;
        public TextMeshProUGUI YesButtonLabel => _yesButtonLabel;
        public TextMeshProUGUI NoButtonLabel => _noButtonLabel;
    }
}
