/*
 * Connects the tavern UI to the game state machine. Once Start has waited one frame, it registers
 * handlers for entering, staying in and leaving the Tavern state. Entering opens the main window
 * through the UI manager and parses the game model's UI parameters into Vars. Staying in the state
 * rebuilds the NPC list only if the exit link changed. Leaving closes and destroys the window. The
 * Show methods are the shared route that the child windows use to navigate, and each one opens the
 * main window first if none exists.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;
using com.rensavik.Unity.Converged;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using TMPro;
using UnityEngine;


namespace ZenbeRix.Tavern.Scripts
{
    public class TavernStarter : ConvergedMonoBehaviour
    {
        private IGameStateChangeNotifier gameStateChangeNotifier;
        private IGameModelProvider gameModelProvider;
        private IUiManager uiManager;
        public GameObject Tavern;
        public TextMeshProUGUI MainTitle;

        /// <summary>
        /// Filled by ParseUiVars. After the first parse it always holds an ExitLnk entry, which
        /// ReloadWindow and the exit request rely on.
        /// </summary>
        public Dictionary<string, string> Vars;

        private IEnumerator Start()
        {

            uiManager = Convergence.Ask<IUiManager>();
            gameStateChangeNotifier = Convergence.Ask<IGameStateChangeNotifier>();
            gameModelProvider = Convergence.Ask<IGameModelProvider>();


            // Services are fetched on the first frame, and the state listeners are registered one
            // frame later.
            yield return null;

            gameStateChangeNotifier.AddStateComeListener(GameStates.Tavern, ShowNpcListWindow);
            gameStateChangeNotifier.AddStateNoChangeListener(GameStates.Tavern, ReloadWindow);
            gameStateChangeNotifier.AddStateGoneListener(GameStates.Tavern, CloseWindowForce);
        }

        protected override void OnDestroy()
        {
            // The null-conditional calls cover a destroy that happens before Start has fetched the
            // notifier.
            gameStateChangeNotifier?.RemoveStateComeListener(GameStates.Tavern, ShowNpcListWindow);
            gameStateChangeNotifier?.RemoveStateNoChangeListener(GameStates.Tavern, ReloadWindow);
            gameStateChangeNotifier?.RemoveStateGoneListener(GameStates.Tavern, CloseWindowForce);
            base.OnDestroy();
        }

        public void ShowNpcListWindow()
        {
            Debug.Log("Tavern: ShowNpcListWindow");
            if (Tavern == null)
                Tavern = uiManager.OpenArbitraryUi(Uis.TavernMainWindow);
            Tavern.GetComponent<TavernMainWindowCompound>().ShowNpcListWindow();

            // Vars is parsed after the NPC list window is created. Code that reads Vars in the
            // same frame as that window's creation therefore sees the new values.
            Vars = ParseUiVars(gameModelProvider.GetGameModel());
        }

        public void ShowDialogListWindow(NpcModel npc, bool isAlone)
        {
            Debug.Log("Tavern: ShowDialogListWindow");
            if (Tavern == null)
                Tavern = uiManager.OpenArbitraryUi(Uis.TavernMainWindow);
            Tavern.GetComponent<TavernMainWindowCompound>().ShowDialogListWindow(npc, isAlone);
        }

        public void ShowDialogWindow(NpcModel npc, DialogModel dialog, bool isAlone)
        {
            Debug.Log("Tavern: ShowDialogWindow");
            if (Tavern == null)
                Tavern = uiManager.OpenArbitraryUi(Uis.TavernMainWindow);
            Tavern.GetComponent<TavernMainWindowCompound>().ShowDialogWindow(npc, dialog, isAlone);
        }

        private void ReloadWindow()
        {
            // Assumes ShowNpcListWindow already filled Vars. Otherwise Vars is null and this
            // lookup throws.
            string oldExitLink = Vars["ExitLnk"];
            Vars = ParseUiVars(gameModelProvider.GetGameModel());
            if (oldExitLink != Vars["ExitLnk"])
            {
                Tavern.GetComponent<TavernMainWindowCompound>().ShowNpcListWindow();
            }
        }

        public void CloseWindow()
        {
            if (Tavern != null)
            {
                Tavern.GetComponent<TavernMainWindowCompound>().RespondToCloseCall();
                // The reference is dropped at once while the exit request is still pending. The
                // window object itself is left to the UI manager or the state-gone handler.
                Tavern = null;
            }
        }

        public void CloseWindowForce()
        {
            Debug.Log("Tavern: Try CloseWindowForce (" + (Tavern != null).ToString() + ", " + uiManager.IsUiInstanceOpen(Tavern).ToString() + ")");
            if (Tavern != null && uiManager.IsUiInstanceOpen(Tavern))
                uiManager.CloseUiInstance(Tavern);
            // Destroy runs even when the UI manager closed nothing, so a window still referenced
            // here never outlives the state.
            Destroy(Tavern);
            Tavern = null;
        }

        public void SetBgGroupBottom(int value)
        {
                Tavern.GetComponent<TavernMainWindowCompound>().SetBgGroupBottom(value);
        }

        private Dictionary<string, string> ParseUiVars(IGameModel vars)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // The null-conditional guards only a missing left_frame element. A left_frame without
            // fv would make the following Elements call throw.
            IEnumerable<XElement> frames = vars.RawData.Root
                .Element("left_frame")
                ?.Element("fv")
                .Elements("param");
            if (frames != null)
                foreach (XElement element in frames)
                    result[element.Element("name").Value] = element.Element("value").Value;
            string exitLink;
            // A missing or empty ExitLnk falls back to a fixed default action link.
            if (!result.TryGetValue("ExitLnk", out exitLink) || string.IsNullOrEmpty(exitLink))
                result["ExitLnk"] = "action.php?xml=1&acode=comeout&obj_type=16&obj_id=48";

            // Decodes the percent escapes for ?, = and &, so "a%3Fb%3D1" becomes "a?b=1". Other
            // escapes are left as they are.
            result["ExitLnk"] = result["ExitLnk"].Replace("%3F", "?").Replace("%3D", "=").Replace("%26", "&");
            return result;
        }
    }
}
