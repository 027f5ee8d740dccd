/*
 * Builds the auction's server URLs from the game model. Awake refuses to run outside the Auction
 * game state, reads six named params from the left_frame/fv param list, and puts the main host URL
 * in front of each value. The provider registers itself with the convergence, so other auction
 * components, such as the instance controller's close handler, can ask for it by type. The URLs
 * are set only in Awake.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.EnumsAndConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.UI.Auction.Instance
{
	internal class AuctionInstancePathsProvider : MonoBehaviour
	{
		[SerializeField] private AbstractConvergence convergence;

		internal string ExitUrl { get; private set; }
		internal string ListUrl { get; private set; }
		internal string AddNewLotUrl { get; private set; }
		internal string RemoveLotUrl { get; private set; }
		internal string BidUrl { get; private set; }
		internal string FavoriteLotUrl { get; private set; }
		
		private void Awake()
		{
			convergence.Register(this);
			IGameModel gameModel = convergence.Ask<IGameModelProvider>().GetGameModel();
			// Register has already run at this point, so a wrong state leaves the provider
			// registered with all its URL properties still null.
			if (gameModel.GameState != GameStates.Auction)
            {
                throw new Exception($"Game State is expected to be '{GameStates.Auction}', but in fact is '{gameModel.GameState}', sorry.");
            }

            IMainHostNameProvider mainHostNameProvider = convergence.Ask<IMainHostNameProvider>();
			
			// A missing link anywhere in this chain makes the list null, and every postfix below
			// then becomes null.
			List<XElement> configuration = gameModel
				.RawData?
				.Root?
				.Element("left_frame")?
				.Element("fv")?
				.Elements("param")
				.ToList();

			string exitUrlPostfix = 
				configuration?.Find(element => element?.Element("name")?.Value == "ExitLnk")?
				.Element("value")?
				.Value;

			string listUrlPostfix = 
				configuration?.Find(element => element?.Element("name")?.Value == "auctionListUrl")?
					.Element("value")?
					.Value;

			string addNewLotUrlPostfix =
				configuration?.Find(element => element?.Element("name")?.Value == "auctionAddUrl")?
					.Element("value")?
					.Value;
			
			string removeLotUrlPostfix =
				configuration?.Find(element => element?.Element("name")?.Value == "auctionRemoveUrl")?
					.Element("value")?
					.Value;

            string bidUrlPostfix =
                    configuration?.Find(element => element?.Element("name")?.Value == "auctionBidUrl")?
                        .Element("value")?
                        .Value;

			string favoriteLotUrlPostfix = configuration?.Find(element => element?.Element("name")?.Value == "auctionFavoriteUrl")?
				.Element("value")?
				.Value;

            // Only the exit link is unescaped; the other postfixes are appended exactly as read. A
            // null postfix concatenates as empty, which leaves just the host URL.
            ExitUrl = mainHostNameProvider.GetMainHostUrl() + UnityWebRequest.UnEscapeURL(exitUrlPostfix);
            ListUrl = mainHostNameProvider.GetMainHostUrl() + listUrlPostfix;
            AddNewLotUrl = mainHostNameProvider.GetMainHostUrl() + addNewLotUrlPostfix;
            RemoveLotUrl = mainHostNameProvider.GetMainHostUrl() + removeLotUrlPostfix;
            BidUrl = mainHostNameProvider.GetMainHostUrl() + bidUrlPostfix;
            FavoriteLotUrl = mainHostNameProvider.GetMainHostUrl() + favoriteLotUrlPostfix;
			
		}

		/// <summary>
		/// Undoes the Register call made in Awake.
		/// </summary>
		private void OnDestroy() => convergence?.Unregister(this);
	}
} // namespace Prividex.Code.Modules.UI.Auction.Instance
