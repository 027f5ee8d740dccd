/*
 * Opens the ColosseumEtc window when the game enters one of three states, choosing the window mode
 * from that state. Start looks up its services through MainConvergence and subscribes one handler
 * to all three states, and OnDestroy unsubscribes it. The handler reads an optional title and
 * description from the game model's raw XML params. It then opens the prefab through the UI
 * manager and calls Setup on the result. For the despair state it first waits for a status fetch
 * to succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ColosseumEtc.Instance;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc
{
  internal class ColosseumEtcLaunchController : MonoBehaviour
  {
    [SerializeField]
    private ColosseumEtcInstance prefab;
    private IUiManager uiManager;
    private IMainHostNameProvider hostsProvider;
    private IGameStateChangeNotifier gameStateChangeNotifier;

    private void Start()
    {
      this.uiManager = MainConvergence.Ask<IUiManager>();
      this.hostsProvider = MainConvergence.Ask<IMainHostNameProvider>();
      this.gameStateChangeNotifier = MainConvergence.Ask<IGameStateChangeNotifier>();
      // The same handler serves all three states and rereads the current state from the game model
      // to pick the mode.
      gameStateChangeNotifier.AddStateComeListener(GameStates.DoubleBattle, new Action(this.HandleRelevantStateCome));
      gameStateChangeNotifier.AddStateComeListener(GameStates.DespairRoad, new Action(this.HandleRelevantStateCome));
      gameStateChangeNotifier.AddStateComeListener(GameStates.WorldArena, new Action(this.HandleRelevantStateCome));
    }

    private void OnDestroy()
    {
      // The null-conditional calls cover destruction before Start ran, when the notifier was never
      // assigned.
      this.gameStateChangeNotifier?.RemoveStateComeListener(GameStates.DoubleBattle, new Action(this.HandleRelevantStateCome));
      this.gameStateChangeNotifier?.RemoveStateComeListener(GameStates.DespairRoad, new Action(this.HandleRelevantStateCome));
      this.gameStateChangeNotifier?.RemoveStateComeListener(GameStates.WorldArena, new Action(this.HandleRelevantStateCome));
    }

    private void HandleRelevantStateCome()
    {
      IGameModel gameModel = MainConvergence.Ask<IGameModelProvider>().GetGameModel();
      GameStates gameState = gameModel.GameState;
      ColosseumEtcMode mode;
      string title;
      string description;
      XDocument rawData = gameModel.RawData;
      // Params sit under root/left_frame/fv as param elements with name and value children. If any
      // level is missing, the list is null, and then title and description stay null too.
      List<XElement> paramElements = (rawData != null ? rawData.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList<XElement>() : null);
      title = paramElements != null ? paramElements.Find(element => element?.Element("name")?.Value == "title")?.Element("value")?.Value : null;
      description = paramElements != null ? paramElements.Find(element => element?.Element("name")?.Value == "description")?.Element("value")?.Value : null;
      switch (gameState)
      {
        case GameStates.DoubleBattle:
          mode = ColosseumEtcMode.Colosseum;
          OpenOrRefresh();
          break;
        case GameStates.DespairRoad:
          IXmlLoader xmlLoader = MainConvergence.Ask<IXmlLoader>();
          string urlPath = paramElements?.Find(element => element?.Element("name")?.Value == "DespairStatusUrl")?.Element("value")?.Value;
          string url = string.Concat(this.hostsProvider.GetMainHostUrl(), urlPath);
          // Opening waits for the status request to succeed. mode is assigned inside the callback
          // because the local function reads the captured variable only when it is called.
          xmlLoader.FetchAsync(url, xDocument =>
          {
            mode = ColosseumEtcMode.TowerOfDespair;
            OpenOrRefresh();
          }, error => throw new Exception("ColosseumEtcLaunchController could not load tower status, sorry. Error: " + error));
          break;
        case GameStates.WorldArena:
          mode = ColosseumEtcMode.DarkVaults;
          OpenOrRefresh();
          break;
        default:
          // Reached only if the notifier calls the handler while the model reports a state other
          // than the three subscribed ones.
          throw new Exception(string.Format("This is {0}. State '{1}' is not supported, sorry.", "ColosseumEtcLaunchController", gameState));
      }

      // Captures mode, title and description, so each case must assign mode before calling it.
      void OpenOrRefresh()
      {
        this.uiManager.OpenUiByPrefab(this.prefab).Setup(mode, title, description);
      }
    }
  }
}
