/*
 * Runs the purchase confirmation dialog. Show fills in the account name, the duration text and one
 * price for both currencies, and selects crystals. The two toggles act as a mutually exclusive
 * currency choice recorded in _forArts. OnBuyClicked closes the dialog and posts the purchase with
 * the ids from Show, then invokes the callback on success; Show must therefore run before it.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.UserInfo.AccountBuy
{
    public class BuyAccountDialogWindowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _accNameText;
        [SerializeField] private TextMeshProUGUI _accTimeText;
        [SerializeField] private TextMeshProUGUI _accPriceCrysText;
        [SerializeField] private TextMeshProUGUI _accPriceArtText;

        [SerializeField] private GameObject _view;

        [SerializeField] private Toggle _crysToggle;
        [SerializeField] private Toggle _artsToggle;

        private Action _onBuyCallback;
        
        private int _accId;
        private int _costId;
        /// <summary>
        /// Set by the toggle handlers; when true, the request carries coin=1.
        /// </summary>
        private bool _forArts;

        public void Show(int accId, int costId, string accName, string accTime, float accPrice, Action onBuyCallback) {
            _accId = accId;
            _costId = costId;
            _onBuyCallback = onBuyCallback;
            _accNameText.text = accName;
            _accTimeText.text = accTime;
            // Both currency labels show the same accPrice.
            _accPriceCrysText.text = accPrice.ToString();
            _accPriceArtText.text = accPrice.ToString();

            _view.SetActive(true);

            // Crystals are selected on open. Only the arts toggle's listener is rebound here, so
            // OnArtsToggle is its only listener.
            _crysToggle.isOn = true;
            _artsToggle.onValueChanged.RemoveAllListeners();
            _artsToggle.onValueChanged.AddListener(OnArtsToggle);
        }

        /// <summary>
        /// The value is ignored, and any change counts as choosing crystals. Listeners are detached
        /// while the other toggle is forced off, so neither handler calls back into the other. Only
        /// the opposite toggle's handler is reattached.
        /// </summary>
        public void OnCrystalsToggle(bool value) {
            _forArts = false;

            _crysToggle.onValueChanged.RemoveAllListeners();
            _artsToggle.onValueChanged.RemoveAllListeners();
            
            _artsToggle.isOn = false;

            _artsToggle.onValueChanged.AddListener(OnArtsToggle);
        }

        public void OnArtsToggle(bool value) {
            _forArts = true;
            _artsToggle.onValueChanged.RemoveAllListeners();
            _crysToggle.onValueChanged.RemoveAllListeners();
            _crysToggle.isOn = false;

            _crysToggle.onValueChanged.AddListener(OnCrystalsToggle);
        }

        /// <summary>
        /// Hides the view, then asks the UI manager to close this instance.
        /// </summary>
        public void Close() {
            _view.SetActive(false);

            Convergence.Ask<IUiManager>().CloseUiInstance(gameObject);
        }

        public void OnBuyClicked() {
            // The dialog closes before the request; the error handler below shows its message
            // all the same.
            Close();

            IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();

            XmlDataProvider xmlDataProvider = Convergence.Ask<XmlDataProvider>();

            // Send the buy message
            Dictionary<string, string> requestParameters = new Dictionary<string, string>();
            // summ is the crystals label text, which Show set from accPrice.
            requestParameters.Add("summ", _accPriceCrysText.text);
            requestParameters.Add("acc_id", _accId.ToString());
            requestParameters.Add("cost_id", _costId.ToString());

            if (_forArts) {
                requestParameters.Add("coin", "1");
            }

            xmlDataProvider.FetchAsync(mainHostNameProvider.GetMainHostUrl() + "xml/accxml.php", requestParameters,
                answerXDoc =>
                {
                    VelroLix.XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer.Root root =
                        answerXDoc.Deserialize<VelroLix.XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer.Root>();

                    // The callback runs only when the reply has no XML error; an XML-level error
                    // is silent here.
                    if (answerXDoc.NoXmlError()) {
                        _onBuyCallback?.Invoke();
                    }
                }, errorMessage =>
                {
                    IMessageDisplay messageDisplay = Convergence.Ask<IMessageDisplay>();
                    messageDisplay.ShowMessage(errorMessage);
                });
        }
    }
}
