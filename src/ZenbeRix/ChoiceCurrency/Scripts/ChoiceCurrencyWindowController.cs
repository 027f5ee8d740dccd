/*
 * Shows a dialog with amounts in three currencies, lets the user tick one, and reports the outcome
 * through callbacks. Start localizes the fixed labels and hooks up both buttons. Set stores the
 * handlers, writes the amounts and hides any currency whose amount is not positive. Yes passes the
 * index of the chosen toggle to the accept handler, and No calls the cancel handler; both then
 * close the window. A close that did not come from a button is also reported as a cancel, and a
 * flag keeps a button close from reporting twice.
 */
using System;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.ChoiceCurrency.Scripts
{
    public class ChoiceCurrencyWindowController : MonoBehaviour, IChoiceCurrencyWindow, IUiCloseHandler
    {
        [SerializeField]
        private ChoiceCurrencyWindowBindings _bindings;

        private Action<int> _acceptHandler;
        private Action _cancelHandler;

        /// <summary>
        /// Set before a button closes the window, so that HandleUiClose skips its own cancel call.
        /// </summary>
        private bool _isClosingByButton;

        private void Start()
        {
            _bindings.Title.text = Shortcuts.Localization.GetLocalizedString("building.repair_select_real");
            _bindings.PremiumLabel.text = Shortcuts.Localization.GetLocalizedString("Popup.BuyItem_crystal");
            _bindings.ArtLabel.text = Shortcuts.Localization.GetLocalizedString("formManager.currency_art_money");
            _bindings.YesButtonLabel.text =  Shortcuts.Localization.GetLocalizedString("building.repair_repeir");
            _bindings.NoButtonLabel.text = Shortcuts.Localization.GetLocalizedString("buttons.cancel");

            _bindings.YesButton.onClick.AddListener(OnYesButtonClicked);
            _bindings.NoButton.onClick.AddListener(OnNoButtonClicked);
        }

        /// <summary>
        /// New handlers replace earlier ones, and a null handler means a click only closes the
        /// window. Amounts of zero or less hide their group but still get their text written; for
        /// example, Set(0, 5m, 0) leaves only the premium group visible.
        /// </summary>
        public void Set(long coinsValue, decimal premiumValue, long artValue,  Action<int> acceptHandler = null, Action cancelHandler = null)
        {
            _acceptHandler = acceptHandler;
            _cancelHandler = cancelHandler;
            
            _bindings.CoinsValue.text = coinsValue.ToString();
            _bindings.PremiumValue.text = premiumValue.ToString();
            _bindings.ArtValue.text = artValue.ToString();
            
            _bindings.CoinsGroup.SetActive(coinsValue > 0);
            _bindings.CoinsGroupDelimeter.SetActive(coinsValue > 0);
            _bindings.PremiumGroup.SetActive(premiumValue > 0);
            _bindings.PremiumGroupDelimeter.SetActive(premiumValue > 0);
            _bindings.ArtGroup.SetActive(artValue > 0);
        }

        private void OnYesButtonClicked()
        {
            // The flag is set before the close call so that, if closing reaches HandleUiClose, the
            // cancel handler is not called a second time.
            _isClosingByButton = true;
            _acceptHandler?.Invoke(GetSelectedCheckbox());
            Shortcuts.UIManager.CloseUiInstance(gameObject);
        }

        private void OnNoButtonClicked()
        {
            _isClosingByButton = true;
            _cancelHandler?.Invoke();
            Shortcuts.UIManager.CloseUiInstance(gameObject);
        }

        /// <summary>
        /// Returns 0 for coins, 1 for premium and 2 for art. If more than one toggle is on, the
        /// first in that order wins, and if none is on the accept handler receives -1.
        /// </summary>
        private int GetSelectedCheckbox()
        {
            if (_bindings.CoinsCheckbox.isOn) return 0;
            if (_bindings.PremiumCheckbox.isOn) return 1;
            if (_bindings.ArtCheckbox.isOn) return 2;
            return -1;
        }

        /// <summary>
        /// Runs when the window closes. Any close that no button started counts as a cancel.
        /// </summary>
        public void HandleUiClose() 
        {
            if (!_isClosingByButton)
            {
                _cancelHandler?.Invoke();
            }
        }
    }
}
