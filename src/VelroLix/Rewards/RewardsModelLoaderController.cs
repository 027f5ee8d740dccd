/*
 * Fetches the four XML documents that a RewardsModel needs, one after another, and hands the
 * finished model to a callback. Each fetch starts inside the success handler of the previous one:
 * the medals list from game.php, then the character data link it names, then the awards shop, then
 * the buy-awards list. Every handler first checks that the view's GameObject still exists and is
 * active, and stops without a result if it does not. Any fetch failure goes to onError, which
 * shows the message unless the view is gone. The callback runs only when all four loads succeed.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using VelroLix.XmlModels.Rewards.GamePHPMedals;
using UnityEngine;

namespace VelroLix.Rewards
{
    internal class RewardsModelLoaderController
    {
        /// <summary>
        /// In read-only mode another user's awards are loaded by _userId instead of the current
        /// user's own links.
        /// </summary>
        private readonly bool _readOnly;
        private readonly long _userId;
        private readonly GameObject _gameObject;
        private readonly IConvergence _convergence;
        private readonly int _userLevel;

        public RewardsModelLoaderController(IConvergence convergence, GameObject gameObject, bool readOnly, long userId, int userLevel)
        {
            _readOnly = readOnly;
            _userId = userId;
            _userLevel = userLevel;
            _gameObject = gameObject;
            _convergence = convergence;
        }

        internal void LoadModel(Action<RewardsModel> callback)
        {
            var mainUrlProvider = _convergence.Ask<IMainHostNameProvider>();
            var xmlLoader = _convergence.Ask<XmlDataProvider>();

            // The first request of the chain; its response provides the links used by the
            // following requests.
            string dataUrl = mainUrlProvider.GetMainHostUrl() + "game.php?mode=xml&flName=medals";

            void loadGamePhpMedals(XDocument gamePhpMedalsRootXml)
            {
                // loaded after kill view - just ignore
                if (this == null || _gameObject == null || !_gameObject.activeSelf)
                    return;

                var gamePhpMedalsRawModel = gamePhpMedalsRootXml.Deserialize<Root>();

                // The character data link is unescaped and used as given, without the host URL
                // prepended.
                string persUrl = gamePhpMedalsRawModel.Medals.Fv.Param.Where(p => p.Name == "PersDataLnk").First().Value.UnEscapeURL();

                void loadPers(XDocument persXmlXDoc)
                {
                    // loaded after kill view - just ignore
                    if (this == null || _gameObject == null || !_gameObject.activeSelf)
                        return;

                    var persXmlRaw = persXmlXDoc.Deserialize<XmlModels.Rewards.BuyMedalWindow.PersXml.Root>();

                    var url = gamePhpMedalsRawModel.Medals.Fv.Param.Where(p => p.Name == "SelfAwardsLnk")
                        .First().Value;

                    if (_readOnly)
                        url = string.Format("srv/user/awards?uid={0}", _userId);

                    var shopUrl = mainUrlProvider.GetMainHostUrl() + url;

                    void loadShop(XDocument shopRootXml)
                    {
                        // loaded after kill view - just ignore
                        if (this == null || _gameObject == null || !_gameObject.activeSelf)
                            return;

                        var buyAwardsUrl = gamePhpMedalsRawModel.Medals.Fv.Param.Where(p => p.Name == "SelfAwardsLnk")
                            .First().Value;

                        if (_readOnly)
                            buyAwardsUrl = string.Format("srv/user/awards?uid={0}&mode=achieve", _userId);
                        else
                        buyAwardsUrl += "&submode=buy_awards";

                        var buyAwardsUrlFinal = mainUrlProvider.GetMainHostUrl() + buyAwardsUrl;

                        void loadBuyAwards(XDocument shopBuyAwardsRootXml)
                        {
                            // loaded after kill view - just ignore
                            if (_gameObject == null || !_gameObject.activeSelf)
                                return;
                            // All four documents are captured by the nested handlers and reach the
                            // model only here, at the end of the chain.
                            callback?.Invoke(new RewardsModel(persXmlRaw, gamePhpMedalsRawModel, shopRootXml, shopBuyAwardsRootXml, _readOnly, _userLevel));
                        }

                        xmlLoader.FetchAsync(buyAwardsUrlFinal, loadBuyAwards, onError, false);
                    }

                    xmlLoader.FetchAsync(shopUrl, loadShop, onError, false);
                }

                xmlLoader.FetchAsync(persUrl, loadPers, onError, false);
            }

            xmlLoader.FetchAsync(dataUrl, loadGamePhpMedals, onError, false);
        }

        /// <summary>
        /// Shared by all four fetches, so a failure at any step ends the chain and shows one
        /// message.
        /// </summary>
        private void onError(string errorMessage)
        {
            // loaded after kill view - just ignore
            if (this == null || _gameObject == null || !_gameObject.activeSelf)
                return;

            var bus = _convergence.Ask<IMessageDisplay>();
            bus.ShowMessage(errorMessage);
        }
    }
}
