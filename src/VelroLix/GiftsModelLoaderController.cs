/*
 * Fetches the player's gifts as XML from the main host and turns them into item models for a
 * callback. LoadModel does nothing when the player id is the default value; otherwise it starts
 * the fetch and marks itself subscribed. A response is dropped if OnUiClose has cleared that flag,
 * or if the owning object is gone or inactive. Errors are shown as a message only while the object
 * is active.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace VelroLix
{
    public class GiftsModelLoaderController
    {
        private readonly IConvergence _convergence;
        private readonly GameObject _gameObject;
        private bool _subscribed;

        public GiftsModelLoaderController(IConvergence convergence, GameObject gameObject)
        {
            _convergence = convergence;
            _gameObject = gameObject;
        }

        public void LoadModel(Action<List<IItemModel>> callback)
        {
            var mainHostNameProvider = _convergence.Ask<IMainHostNameProvider>();
            var xmlDataProvider = _convergence.Ask<XmlDataProvider>();
            var playerModelProvider = 
                _convergence.Ask<ICharacterInfoProvider>();
            var playerModel = 
                playerModelProvider.GetPlayerModel();
            
            var playerId = playerModel.PlayerId;

            // A default player id means no fetch and no callback.
            if (playerId == default)
                return;

            // The host URL and the path are joined with no separator added between them.
            var url = $"{mainHostNameProvider.GetMainHostUrl()}" +
                      $"xml/decors.php?mode=presents&uid={playerId}";

            xmlDataProvider.FetchAsync(url, rootXml =>
            {
                // Checked when the response arrives, so a UI close or deactivation between request
                // and response discards the result.
                if (!_subscribed || this == null || _gameObject == null || !_gameObject.activeSelf)
                    return;

                var itemModelsFactory = _convergence.Ask<IItemModelsFactory>();

                var xml = rootXml.ToString();
                // Models built from the XML root go to the caller's callback; a null callback is
                // skipped.
                itemModelsFactory.ProduceModelsByXmlDataRoot<ItemsDatasWithRootRootTag>(rootXml.Root, queryResult =>

                callback?.Invoke(queryResult));
            }, onError);
            
            _subscribed = true;
        }

        /// <summary>
        /// Clears the flag so a response still in flight is ignored.
        /// </summary>
        internal void OnUiClose() => _subscribed = false;

        private void onError(string errorMessage)
        {
            if (!_gameObject.activeSelf)
                return;
            var messageDisplay = _convergence.Ask<IMessageDisplay>();
            messageDisplay.ShowMessage(errorMessage);
        }
    }
}
