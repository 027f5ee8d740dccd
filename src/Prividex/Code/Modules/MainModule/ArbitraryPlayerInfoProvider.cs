/*
 * Registers with the convergence on Awake and leaves it on destroy, so other parts can ask for it
 * by interface. Each call to GetArbitraryPlayerInfo builds a fresh PlayerModel, starts two
 * independent fetches on the main host and returns the model at once, still empty. The model fills
 * itself when the user_info document arrives. The item list goes to the caller's handler when the
 * second document arrives. Nothing here orders the two results, and both failures go to the same
 * log.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine;

namespace Prividex.Code.Modules.MainModule
{
    /// <summary>
    /// Any player's model by id, as the character info shows it: a model filled from that player's data
    /// (xml/persxml.php?mode=user_info&amp;uid=), populated once it arrives, and the items on the player
    /// (xml/persxml.php?v=3&amp;uid=) handed on later.
    /// </summary>
    internal class ArbitraryPlayerInfoProvider : MonoBehaviour, IArbitraryPlayerInfoProvider
    {
        [SerializeField]
        private AbstractConvergence convergence;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public IPlayerModel GetArbitraryPlayerInfo(long playerId, Action<List<IItemModel>> itemsHandler)
        {
            var model = new PlayerModel();
            var host = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            var loader = convergence.Ask<IXmlLoader>();
            // The model's own Populate is the success handler, so the caller learns of the data
            // through the model's events rather than through this method.
            loader.FetchAsync(host + "xml/persxml.php?mode=user_info&uid=" + playerId, model.Populate, Error, false);
            loader.FetchAsync(host + "xml/persxml.php?v=3&uid=" + playerId, data =>
            {
                var items = new List<IItemModel>();
                // A missing root, items element or item elements gives an empty list, and the
                // handler is still called with it.
                foreach (var element in data.Root?.Element("items")?.Elements("item") ?? new XElement[0])
                {
                    var item = convergence.Ask<IItemModelsFactory>().ProduceEmptyModel();
                    // Each item element is deserialized on its own into FullItemData, and the
                    // result fills a fresh empty model from the factory.
                    item.PopulateFromFullData((FullItemData)new XmlSerializer(typeof(FullItemData)).Deserialize(element.CreateReader()));
                    items.Add(item);
                }
                // The handler is called only on success, because Error only logs.
                itemsHandler(items);
            }, Error, false);
            // The returned model is unpopulated until the first fetch succeeds.
            return model;
        }

        private static void Error(string error) => Debug.LogError("A player's data failed to load. " + error);
    }
}
