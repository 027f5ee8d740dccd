/*
 * Fetches the payments XML from the main host and turns it into a PayBonusesModel for a caller's
 * callback. A response is used only while the loader is still subscribed and its GameObject exists
 * and is active. OnUiClose clears the subscription so late results are dropped. Fetch errors are
 * shown through IMessageDisplay, but only while the GameObject is active.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.XmlModels.PayBonuses;
using UnityEngine;

namespace VelroLix.PayBonuses {
    public class PayBonusesModelLoaderController {
        private IConvergence _convergence;
        private GameObject _gameObject;
        private Boolean _isSubscribed;

        public PayBonusesModelLoaderController(IConvergence convergence, GameObject gameObject) {
            _convergence = convergence;
            _gameObject = gameObject;
        }

        public void OnUiClose() => _isSubscribed = false;

        public void LoadModel(Action<PayBonusesModel> callback) {
            var mainHost = _convergence.Ask<IMainHostNameProvider>();
            var xmlDataProvider = _convergence.Ask<XmlDataProvider>();

            // The query path is appended directly to the host URL, so GetMainHostUrl must return
            // it ending with a slash.
            string xmlBundleRequestUrl = mainHost.GetMainHostUrl() + "xml/infoxml.php?mode=payments";
            xmlDataProvider.FetchAsync(xmlBundleRequestUrl, xml => {
                // Drops the response when OnUiClose has run, or when the GameObject is destroyed
                // or inactive, so no model reaches a closed window.
                if (!(_isSubscribed && this != null && _gameObject != null && _gameObject.activeSelf)) return;
                var produceBundlesData = xml.Deserialize<Payments>();
                // The callback is optional; with null, the XML is still deserialized and the model
                // built, but nothing receives it.
                callback?.Invoke(new PayBonusesModel(produceBundlesData));
            }, onError, false);

            _isSubscribed = true;
        }

        private void onError(string errorMessage) {
            if (!_gameObject.activeSelf) return;

            var messageDisplay = _convergence.Ask<IMessageDisplay>();
            messageDisplay.ShowMessage(errorMessage);
        }
    }
}
