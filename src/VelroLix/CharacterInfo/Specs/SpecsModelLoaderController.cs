/*
 * Loads the two specs tables from the main host one after the other: the rep request starts only
 * after the chrs answer arrives. It then deserializes both and passes them to the callback, the
 * chrs model first. Answers are dropped after OnUiClose or when the owning object is destroyed or
 * inactive. Errors from either fetch show a message only while the object is active.
 */
using System;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.XmlModels.CharacterInfo.Specs;
using Root = VelroLix.XmlModels.CharacterInfo.Specs.Root;

namespace VelroLix.CharacterInfo.Specs
{
    class SpecsModelLoaderController
    {
        private IConvergence _convergence;
        private GameObject _gameObject;
        private bool _isUnsubscribed;

        public SpecsModelLoaderController(IConvergence convergence, GameObject gameObject)
        {
            _convergence = convergence;
            _gameObject = gameObject;
        }

        public void LoadModel(Action<SpecsModel, SpecsModel> callback)
        {
            // Cleared so that a load started after OnUiClose is still delivered.
            _isUnsubscribed = false;

            var mainHostNameProvider = _convergence.Ask<IMainHostNameProvider>();
            var xmlLoader = _convergence.Ask<XmlDataProvider>();
            xmlLoader.FetchAsync(mainHostNameProvider.GetMainHostUrl() + "xml/persxml.php?mode=chrs",
                chrsXml =>
                {
                    // Checked at each stage because the UI may be closed or hidden between the two
                    // requests.
                    if (_isUnsubscribed || this == null || _gameObject == null || !_gameObject.activeSelf) return;
                    xmlLoader.FetchAsync(mainHostNameProvider.GetMainHostUrl() + "xml/persxml.php?mode=rep",
                        repXml =>
                        {
                            if (_isUnsubscribed || this == null || _gameObject == null || !_gameObject.activeSelf)
                                return;
                            callback?.Invoke(new SpecsModel((chrsXml).Deserialize<Root>()),
                                new SpecsModel(repXml.Deserialize<Root>()));
                        }, onError, false);
                }, onError, false);
        }

        internal void OnUiClose() => _isUnsubscribed = true;

        private void onError(string errorMessage)
        {
            // An error that arrives while the object is hidden is not shown.
            if (!_gameObject.activeSelf) return;
            var _messageDisplay = _convergence.Ask<IMessageDisplay>();
            _messageDisplay.ShowMessage(errorMessage);
        }
    }
}
