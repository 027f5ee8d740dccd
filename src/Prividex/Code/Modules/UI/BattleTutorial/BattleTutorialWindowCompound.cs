/*
 * Shows the race-specific battle tutorial window. When the player presses the battle button, it
 * hides the window and spawns a small battlefield whose controller reports back when the battle
 * finishes. Start reads the player's race from the game model XML, falls back to 1, and toggles
 * the human and dwarf objects to match. After the tutorial battle finishes, a request with
 * training=end goes to the main host. Success triggers a game state recheck, while failure shows a
 * connection error and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.BattleTutorial {
    using System.Collections.Generic;
    using UnityEngine;

    internal class BattleTutorialWindowCompound : MonoBehaviour {
        [SerializeField]
        private AbstractConvergence convergence;
        [SerializeField]
        private GameObject uiRoot;
        [SerializeField]
        private Button toBattleButton;
        [SerializeField]
        private List<GameObject> humanThings;
        [SerializeField]
        private List<GameObject> dwarfThings;
        [SerializeField]
        private GameObject smallHumanBattlefieldPrefab;
        [SerializeField]
        private GameObject smallDwarfBattlefieldPrefab;

        private Races race;
        private IGlobalPreloader preloader;

        void Start () {
            preloader = convergence.Ask<IGlobalPreloader>();

            toBattleButton.onClick.AddListener(HandleToBattleButtonClick);

            XDocument gameModel = convergence.Ask<IGameModelProvider>().GetGameModel().RawData;

            // A missing left_frame, fv block, race_id param or value leaves raceValue null.
            string raceValue = gameModel.Root?.Element("left_frame")?.Element("fv")?.Elements("param")
                .FirstOrDefault(element => element.Element("name")?.Value == "race_id")
                ?.Element("value")
                ?.Value;
            
            if (raceValue == null) {

                // Fallback race id used when the model gives none.
                raceValue = "1";
            }

            // Convert.ToInt32 throws FormatException on a non-numeric value. An id outside the
            // Races values still casts, leaving both object lists inactive and making the button
            // click throw.
            race = (Races)Convert.ToInt32(raceValue);

            humanThings.ForEach(thing => thing.SetActive(race == Races.Human));
            dwarfThings.ForEach(thing => thing.SetActive(race == Races.Dwarf));
        }

        private void HandleToBattleButtonClick() {
            uiRoot.SetActive(false);

            GameObject battlefield;

            switch (race) {
                case Races.Dwarf:
                    battlefield = Instantiate(smallDwarfBattlefieldPrefab);
                    break;
                case Races.Human:
                    battlefield = Instantiate(smallHumanBattlefieldPrefab);
                    break;
                default:
                    // Reached for any race other than Dwarf or Human.
                    throw new ArgumentOutOfRangeException();
            }

            // The controller is added at runtime, so the prefab needs none of its own; Run
            // receives the container, the spawned object and the finish callback.
            BattleTutorialFieldController battleTutorialFieldController = battlefield.AddComponent<BattleTutorialFieldController>();
            battleTutorialFieldController.Run(convergence, battlefield, HandleFinishCallback);
        }

        private void HandleFinishCallback() {
            SendFinish();
        }

        private void SendFinish() {
            // This LoadBegin is paired with the LoadEnd in both HandleSuccess and HandleError.
            preloader.LoadBegin();

            string url = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();

            Dictionary<string, string> arguments = new Dictionary<string, string> { { "training", "end" } };

            convergence.Ask<IXmlLoader>().FetchAsync(url + "xml/tryxml.php", arguments, HandleSuccess, HandleError, true);
        }

        private void HandleError(string error) {
            preloader.LoadEnd();

            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();

            // Thrown after the preloader is closed and the message shown, so the user sees the
            // error before the exception propagates.
            throw new Exception("BattleTutorialWindowCompound got error while requesting training end. Error: " + error);
        }

        private void HandleSuccess(XDocument obj) {
            preloader.LoadEnd();

            convergence.Ask<IGameStateChangeChecker>().CheckGameStateChange();
        }
    }
}
