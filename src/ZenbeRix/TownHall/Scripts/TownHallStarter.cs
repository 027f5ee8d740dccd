/*
 * Listens for the Town state and, on entering it, fetches the clan lobby XML, deserializes it into
 * one TownHallInfoModel kept for the component's life, and then opens the common window and hands
 * that model to its money tab. Each reload the tab asks for refills the same model instance and
 * passes it back through SetNewModel. Listeners added in Start are removed in OnDestroy. Closing
 * the window while still in Town sends the exit link found in the game model's raw XML; success
 * triggers a game state check.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Networking;
using ZenbeRix.TownHall.Scripts.TownHallCoffers.TownHallCofferMoneyTab;
using ZenbeRix.TownHall.Scripts.TownHallRegistration;

namespace ZenbeRix.TownHall.Scripts
{
    /// <summary>
    /// Opens the town hall (Uis.TownHallCommon, holding the coffers' money tab) when the game enters it: the clan's
    /// lobby (xml/heraldxml.php?t=clanInfo) is loaded into the clan's model first, and again when the tab asks. Closing
    /// the window leaves the building (the building's ExitLnk); leaving it closes the window.
    /// </summary>
    public class TownHallStarter : ConvergedMonoBehaviour
    {
        private IUiManager uiManager;
        private TownHallInfoModel model;
        /// <summary>
        /// Kept so OnDestroy can remove the same two listeners that Start added.
        /// </summary>
        private IGameStateChangeNotifier notifier;

        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
            notifier = Convergence.Ask<IGameStateChangeNotifier>();
            notifier.AddStateComeListener(GameStates.Town, LoadAndShowWindow);
            notifier.AddStateGoneListener(GameStates.Town, CloseWindow);
            uiManager.OnUiClose += OnUiClose;
        }

        protected override void OnDestroy()
        {
            // The null checks cover a component destroyed before its Start ran, when neither field
            // has been set.
            notifier?.RemoveStateComeListener(GameStates.Town, LoadAndShowWindow);
            notifier?.RemoveStateGoneListener(GameStates.Town, CloseWindow);
            if (uiManager != null) uiManager.OnUiClose -= OnUiClose;
            base.OnDestroy();
        }

        private void LoadAndShowWindow() => LoadModel(ShowWindow);

        private void CloseWindow() => uiManager.CloseUiInstancesByType(Uis.TownHallCommon);

        private void ShowWindow()
        {
            var coffers = uiManager.OpenArbitraryUi(Uis.TownHallCommon).GetComponentInChildren<TownHallCoffersMoneyCompound>();
            // Set before the tab's Start, which draws it.
            coffers.Model = model;
            // Each opened window gets its own handler. A reload fills the shared model again
            // before calling SetNewModel, so the tab is handed the same object it already holds,
            // with new contents.
            coffers.OnUpdateModelEvent += () => LoadModel(() => coffers.SetNewModel(model));
        }

        private void LoadModel(Action then)
        {
            var url = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/heraldxml.php?t=clanInfo";
            Convergence.Ask<XmlDataProvider>().FetchAsync(url, xDocument =>
            {
                // A missing error attribute or "0" means success. Any other value is shown to the
                // player, and then is skipped, so the window does not open on a failed first load.
                var error = xDocument.Root.Attribute("error")?.Value;
                if (!string.IsNullOrEmpty(error) && error != "0")
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                    return;
                }
                // Created only once and filled again by Construct on each later load, which is why
                // the money tab's Model reference stays current.
                if (model == null) model = ScriptableObject.CreateInstance<TownHallInfoModel>();
                model.Construct((TownHallXmlStructures.TownHallLobbyDataRoot)new XmlSerializer(typeof(TownHallXmlStructures.TownHallLobbyDataRoot))
                    .Deserialize(xDocument.CreateReader()));
                then();
            }, error => Debug.LogError("Town hall: XML document failed to load. " + error), false);
        }

        private void OnUiClose(Uis closedUi)
        {
            var gameModel = Convergence.Ask<IGameModelProvider>().GetGameModel();
            // Ignores any other window, and also a close after the state has already left Town, so
            // closing the window through CloseWindow sends nothing.
            if (closedUi != Uis.TownHallCommon || gameModel.GameState != GameStates.Town) return;
            // If any element along left_frame/fv/param is missing, or no param is named ExitLnk,
            // the link is null and an empty string is sent.
            var exitLink = gameModel.RawData.Root.Element("left_frame")?.Element("fv")?.Elements("param")
                .FirstOrDefault(param => param.Element("name")?.Value == "ExitLnk")?.Element("value")?.Value;
            Convergence.Ask<TownHallRegistrationDataProvider>().SendExitSignal(UnityWebRequest.UnEscapeURL(exitLink ?? ""), data =>
            {
                // Here only an error equal to "0" counts as success; a missing attribute reaches
                // ShowMessage as null.
                if (data.Attribute("error")?.Value != "0")
                    Convergence.Ask<IMessageDisplay>().ShowMessage(data.Attribute("error")?.Value);
                else
                    Convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
            });
        }
    }
}
