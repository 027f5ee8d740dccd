/*
 * Drives the training window. A preloader stays visible until the video is prepared, and
 * race-specific artwork is picked from the game model XML. Reaching the video's loop point or
 * pressing the finish button both go through SendFinish, which posts "training=end" to the main
 * host. A successful reply triggers a game state recheck, and a failed request throws. A video
 * load error hides the preloader and shows a localized connection error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Button = UnityEngine.UI.Button;

namespace Prividex.Code.Modules.UI.Training
{
	internal class TrainingWindowCompound : ConvergedMonoBehaviour
	{
		[SerializeField] private Button finishButton;
		[SerializeField] private Button repeatButton;
		[SerializeField] private SimpleAutonomousVideoPlayer player;
		[SerializeField] private GameObject preloader;
		[SerializeField] private List<GameObject> humanThings;
		[SerializeField] private List<GameObject> dwarfThings;

		private IRawLocalizationDataProvider localization;

		private void Start()
		{
			localization = Convergence.Ask<IRawLocalizationDataProvider>();

			preloader.SetActive(true);
			player.OnLoopPointReach += HandleLoopPointReach;
			player.OnError += HandleVideoLoadError;
			player.OnPrepared += HandleVideoPrepared;
			finishButton.onClick.AddListener(HandleFinishButtonClick);
			repeatButton.gameObject.SetActive(false);

			var gameModelProvider = Convergence.Ask<IGameModelProvider>();
			var gameModelXmlDocument = gameModelProvider.GetGameModel().RawData;
			// Reads the race from left_frame/fv/param, using the param whose name is race_id. "1"
			// is used when an element or value on the path is missing, but First throws if params
			// exist and none is named race_id.
			var paramsValue =
				gameModelXmlDocument.Root?.Element("left_frame")?.Element("fv")?.Elements("param")
					.First(element => element.Element("name")?.Value == "race_id")?.Element("value")?.Value ??
				"1";
			// Convert.ToInt32 throws on non-numeric text, and the parsed number is cast straight
			// to Races without a range check.
			var race = (Races) Convert.ToInt32(paramsValue);
			humanThings.ForEach(thing => thing.SetActive(race == Races.Human));
			// Races other than Human and Dwarf hide both artwork sets.
			dwarfThings.ForEach(thing => thing.SetActive(race == Races.Dwarf));
		}

		private void HandleVideoPrepared()
		{
			preloader.SetActive(false);
		}

		private void HandleVideoLoadError(VideoPlayer source, string message)
		{
			preloader.SetActive(false);
			var messageDisplay = Convergence.Ask<IMessageDisplay>();
			messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
		}

		private void HandleLoopPointReach(VideoPlayer source)
		{
			SendFinish();
		}

		private void HandleFinishButtonClick()
		{
			SendFinish();
		}

		private void SendFinish()
		{
			// Blocks further clicks while the request runs. The loop-point path does not check
			// this flag.
			finishButton.interactable = false;
			var mainHostUrl = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
			var dataDictionary = new Dictionary<string, string>
			{
				{"training", "end"}
			};
			Convergence.Ask<XmlDataProvider>().FetchAsync(mainHostUrl + "xml/tryxml.php", dataDictionary,
				HandleSuccess, HandleError);
		}

		private void HandleError(string error)
		{
			// Thrown from the request callback, so it surfaces wherever XmlDataProvider invokes
			// the error handler.
			throw new Exception("TrainingWindowCompound could got error while requesting training end. Error: " +
			                    error);
		}

		private void HandleSuccess(XDocument obj)
		{
			// After the server accepts the training end, the state check lets the game leave the
			// training state.
			var stateChangeChecker = Convergence.Ask<IGameStateChangeChecker>();
			stateChangeChecker.CheckGameStateChange();
		}
	}
}
