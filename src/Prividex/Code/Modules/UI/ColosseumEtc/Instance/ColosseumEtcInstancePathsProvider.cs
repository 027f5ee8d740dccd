/*
 * Builds the server URLs the window's parts use, once, in Awake, from the game model's raw XML
 * params. It registers itself so those parts can ask MainConvergence for it. Each URL is the main
 * host URL followed by a param value looked up by name. Only the three window states are accepted;
 * any other state throws before any URL is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance
{
  internal class ColosseumEtcInstancePathsProvider : MonoBehaviour
  {
    internal string ExitUrl { get; private set; }

    internal string ColiseumUrl { get; private set; }

    internal string DarkVaultsStatusUrl { get; private set; }

    internal string TowerAndFortressStatusUrl { get; private set; }

    internal string DarkVaultsEnterUrl { get; private set; }

    internal string DarkVaultsBuySlotUrl { get; private set; }

    internal string TowerAndFortressBidUrl { get; private set; }

    private void Awake()
    {
      MainConvergence.Register(this);
      IGameModel gameModel = MainConvergence.Ask<IGameModelProvider>().GetGameModel();
      switch (gameModel.GameState)
      {
        case GameStates.DoubleBattle:
        case GameStates.DespairRoad:
        case GameStates.WorldArena:
          IMainHostNameProvider mainHostNameProvider = MainConvergence.Ask<IMainHostNameProvider>();
          XDocument rawData = gameModel.RawData;
          // Params sit under root/left_frame/fv. When any level is missing, the list is null and
          // every lookup below yields null.
          List<XElement> paramElements = (rawData != null ? rawData.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList<XElement>() : null);
          string mainHostUrl = mainHostNameProvider.GetMainHostUrl();
          string exitUrlPath = paramElements?.Find(element => element?.Element("name")?.Value == "ExitLnk")?.Element("value")?.Value;
          // Only the exit and coliseum paths are unescaped, so a percent-encoded value such as
          // %2Fexit becomes /exit before being joined to the host.
          this.ExitUrl = mainHostUrl + UnityWebRequest.UnEscapeURL(exitUrlPath);
          string coliseumUrlPath = paramElements?.Find(element => element?.Element("name")?.Value == "ColiseumXml")?.Element("value")?.Value;
          this.ColiseumUrl = mainHostUrl + UnityWebRequest.UnEscapeURL(coliseumUrlPath);
          // Concatenating a null value leaves just the host URL, so a missing param yields the
          // bare host rather than null.
          this.DarkVaultsStatusUrl = mainHostUrl + paramElements?.Find(element => element?.Element("name")?.Value == "BttlgroundStatusUrl")?.Element("value")?.Value;
          this.DarkVaultsEnterUrl = mainHostUrl + paramElements?.Find(element => element?.Element("name")?.Value == "BttlgroundRequestUrl")?.Element("value")?.Value;
          this.DarkVaultsBuySlotUrl = mainHostUrl + paramElements?.Find(element => element?.Element("name")?.Value == "BttlgroundBuySlotUrl")?.Element("value")?.Value;
          this.TowerAndFortressStatusUrl = mainHostUrl + paramElements?.Find(element => element?.Element("name")?.Value == "DespairStatusUrl")?.Element("value")?.Value;
          this.TowerAndFortressBidUrl = mainHostUrl + paramElements?.Find(element => element?.Element("name")?.Value == "DespairBidUrl")?.Element("value")?.Value;
          break;
        default:
          throw new Exception("Game State '" + gameModel.GameState.ToString() + "' is not supported, sorry.");
      }
    }

    private void OnDestroy() => MainConvergence.Unregister(this);
  }
}
