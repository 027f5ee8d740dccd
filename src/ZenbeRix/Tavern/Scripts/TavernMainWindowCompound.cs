/*
 * Hosts the tavern window and swaps its content between the NPC list, an NPC's dialog list and a
 * single dialog. Each Show method destroys the current child window before instantiating the next
 * one under the stage, so only one child exists at a time. The two list views share a 680×370
 * centred layout, while the dialog view uses an uncentred 680×580 reference size. On close it
 * sends the exit request built by TavernStarter and hands back loaded textures. Start publishes
 * the title label to TavernStarter, and the child windows write into that label.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using System.Xml.Linq;
using TMPro;
using UnityEngine;


namespace ZenbeRix.Tavern.Scripts
{
    public class TavernMainWindowCompound : ConvergedMonoBehaviour, ICloseCallUiResponder, IUiCloseHandler
    {
        [SerializeField] private GameObject stage;
        [SerializeField] private GameObject npcListWindow;
        [SerializeField] private GameObject dialogListWindow;
        [SerializeField] private GameObject dialogWindow;
        [SerializeField] private RectTransform _bgGroup;
        [SerializeField] private TextMeshProUGUI mainTitle;
        [SerializeField] private UIScalerPlatformDependent _uIScalerPlatformDependent = null;

        private IMessageDisplay messageDisplay;
        private IGameStateChangeChecker gameStateChangeCheker;
        private TavernDataProvider dataProvider;

        /// <summary>
        /// Holds the one child window now shown. It is null before the first Show call and briefly
        /// during each swap.
        /// </summary>
        private GameObject currentWindow;

        private void Start()
        {
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            gameStateChangeCheker = Convergence.Ask<IGameStateChangeChecker>();
            dataProvider = Convergence.Ask<TavernDataProvider>();

            Convergence.Ask<TavernStarter>().MainTitle = mainTitle;
        }

        public void RespondToCloseCall()
        {
            Debug.Log("Tavern: Send Exit Signal To Close Tavern");
            // The exit link comes from TavernStarter.Vars. ParseUiVars always fills it, but only
            // after ShowNpcListWindow has run at least once.
            dataProvider.SendExitSignal(Convergence.Ask<TavernStarter>().Vars["ExitLnk"], delegate (XElement data)
            {
                // An error code other than "0" is shown to the player. Only a "0" triggers a game
                // state check, and the log line after this runs in both cases.
                if (data.Attribute("error").Value!="0")
                    messageDisplay.ShowMessage(data.Attribute("error").Value);
                else
                    gameStateChangeCheker.CheckGameStateChange();
                Debug.Log("Tavern: Exit Signal To Close Tavern is Success and CheckGameStateChange is Run");

            });
        }

        public void HandleUiClose()
        {
            dataProvider.ReturnAllTextures();
        }


        public void SetBgGroupBottom(int value)
        {
            // Changes only the bottom offset of the background group and keeps its left offset. A
            // value of 0 pins it to the bottom edge.
            _bgGroup.offsetMin = new Vector2(_bgGroup.offsetMin.x, value);
        }

        public void ShowNpcListWindow()
        {
            if (currentWindow != null){Destroy(currentWindow);
                currentWindow = null;
            }

            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical,
                370
            );

            _uIScalerPlatformDependent.SetReferenceSize(new Vector2Int(680, 370));
            _uIScalerPlatformDependent.SetCenter(true);
            SetBgGroupBottom(0);

            currentWindow = Instantiate(npcListWindow, stage.transform);
        }

        public void ShowDialogListWindow(NpcModel npc, bool isAlone)
        {
            if (currentWindow != null)
            {
                Destroy(currentWindow);
                currentWindow = null;
            }

            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical,
                370
            );

            _uIScalerPlatformDependent.SetReferenceSize(new Vector2Int(680, 370));
            _uIScalerPlatformDependent.SetCenter(true);
            SetBgGroupBottom(0);

            currentWindow = Instantiate(dialogListWindow, stage.transform);
            // Start on the new instance runs after Instantiate returns. The NPC and flag set here
            // are therefore in place before the child starts loading its dialog list.
            currentWindow.GetComponent<TavernDialogListCompound>().Npc = npc;
            currentWindow.GetComponent<TavernDialogListCompound>().IsAlone = isAlone;
        }

        public void ShowDialogWindow(NpcModel npc, DialogModel dialog, bool isAlone)
        {
            if (currentWindow != null)
            {
                Destroy(currentWindow);
                currentWindow = null;
            }

            // Unlike the list views, the dialog view leaves the window height and background
            // offset as the previous view set them.
            _uIScalerPlatformDependent.SetReferenceSize(new Vector2Int(680, 580));
            _uIScalerPlatformDependent.SetCenter(false);

            currentWindow = Instantiate(dialogWindow, stage.transform);
            currentWindow.GetComponent<TavernDialogCompound>().Npc = npc;
            currentWindow.GetComponent<TavernDialogCompound>().Dialog = dialog;
            currentWindow.GetComponent<TavernDialogCompound>().IsAlone = isAlone;
        }
    }
}
