/*
 * Builds the full request URLs for the auction and exchange (Birja) screens once, in Awake, and
 * exposes them as read-only properties. It registers itself with MainConvergence, reads the game
 * model and requires the Auction state. It then looks up named param entries under left_frame/fv
 * in the model's raw XML and prefixes each with the host URL from IMainHostNameProvider. The Birja
 * URLs are fixed paths and are not read from the data. Readers should run after Awake has filled
 * the properties.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionInstancePathsProvider : MonoBehaviour
    {
        internal string ExitUrl { get; private set; }
        internal string AuctionListUrl { get; private set; }
        internal string AuctionAddNewLotUrl { get; private set; }
        internal string AuctionRemoveLotUrl { get; private set; }
        internal string AuctionBidUrl { get; private set; }
        internal string AuctionFavoriteLotUrl { get; private set; }

        internal string BirjaListUrl { get; private set; }
        internal string BirjaSellUrl { get; private set; }
        internal string BirjaAddNewEntryUrl { get; private set; }
        internal string BirjaRemoveEntryUrl { get; private set; }

        private void Awake()
        {
            // Registration comes before the state check, so it happens even when Awake then
            // throws.
            MainConvergence.Register(this);

            var gameModel = MainConvergence.Ask<IGameModelProvider>().GetGameModel();
            
            // Only the auction state carries the param list read below; any other state
            // aborts Awake with an exception.
            if (gameModel.GameState != GameStates.Auction)
            {
                throw new Exception("Game State is expected to be '" + GameStates.Auction 
                                                                     + "', but in fact is '" + gameModel.GameState 
                                                                     + "', sorry.");
            }

            var mainHostNameProvider = MainConvergence.Ask<IMainHostNameProvider>();
            // The null-conditional chain yields a null list if any element on the path is absent;
            // ToList is needed for List.Find below.
            var paramElements = gameModel.RawData?.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList();

            // Find returns the first param whose name matches, so on duplicate names the first
            // wins; a missing name gives null.
            string exitUrl = paramElements?
                .Find(element => element?.Element("name")?.Value == "ExitLnk")?
                .Element("value")?.Value;
            
            string auctionListUrl = paramElements?
                .Find(element => element?.Element("name")?.Value == "auctionListUrl")?
                .Element("value")?.Value;
            
            string auctionAddNewLotUrl = paramElements?
                .Find(element => element?.Element("name")?.Value == "auctionAddUrl")?
                .Element("value")?.Value;

            string auctionRemoveLotUrl = paramElements?
                .Find(element => element?.Element("name")?.Value == "auctionRemoveUrl")?
                .Element("value")?.Value;

            string auctionBidUrl = paramElements?
                .Find(element => element?.Element("name")?.Value == "auctionBidUrl")?
                .Element("value")?.Value;

            string auctionFavoriteLotUrl = paramElements?
                .Find(element => element?.Element("name")?.Value == "auctionFavoriteUrl")?
                .Element("value")?.Value;

            // Only the exit link is unescaped; the other values are used as stored. In C#
            // concatenation a null value adds nothing, so a missing auction param leaves just the
            // host URL.
            ExitUrl = mainHostNameProvider.GetMainHostUrl() + UnityWebRequest.UnEscapeURL(exitUrl);
            AuctionListUrl = mainHostNameProvider.GetMainHostUrl() + auctionListUrl;
            // Adds v=3 as an extra query argument: "host/list.php?x=1" becomes
            // "host/list.php?x=1&v=3", while "host/list.php" becomes "host/list.php?v=3".
            AuctionListUrl = AuctionListUrl + (AuctionListUrl.Contains("?") ? "&" : "?") + "v=3";
            AuctionAddNewLotUrl = mainHostNameProvider.GetMainHostUrl() + auctionAddNewLotUrl;
            AuctionRemoveLotUrl = mainHostNameProvider.GetMainHostUrl() + auctionRemoveLotUrl;
            AuctionBidUrl = mainHostNameProvider.GetMainHostUrl() + auctionBidUrl;
            AuctionFavoriteLotUrl = mainHostNameProvider.GetMainHostUrl() + auctionFavoriteLotUrl;

            // Of the four fixed exchange paths, only the list request carries v=3.
            BirjaListUrl = mainHostNameProvider.GetMainHostUrl() + "xml/bursexml.php?mode=list&v=3";
            BirjaSellUrl = mainHostNameProvider.GetMainHostUrl() + "xml/bursexml.php?mode=sell";
            BirjaAddNewEntryUrl = mainHostNameProvider.GetMainHostUrl() + "xml/bursexml.php?mode=add";
            BirjaRemoveEntryUrl = mainHostNameProvider.GetMainHostUrl() + "xml/bursexml.php?mode=remove";
        }

        private void OnDestroy()
        {
            // Pairs with the Register call in Awake.
            MainConvergence.Unregister(this);
        }
    }
}
