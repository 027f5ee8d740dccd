/*
 * Drives the tavern's NPC list window. On Start it requests the list data, and the callback
 * rebuilds NpcModel objects from each NpcData entry. When exactly one NPC comes back and it is not
 * a building NPC, the list is skipped. The code then either runs that NPC's action or opens its
 * dialog list with IsAlone set. Otherwise UpdateView fills the header and instantiates one row per
 * model. Models and rows belong to this component and are destroyed in Clear.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using com.rensavik.Unity.Converged;
using System.Collections.Generic;
using System.Dynamic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;


namespace ZenbeRix.Tavern.Scripts
{
    public class TavernNpcListCompound : ConvergedMonoBehaviour
    {
        private IMessageDisplay messageDisplay;
        private IGameStateChangeChecker gameStateChangeCheker;
        private TavernDataProvider dataProvider;
        private TavernNpcListBindings bindings;
        private IRawLocalizationDataProvider localizations;

        private List<NpcModel> npcList=new List<NpcModel>();
        private List<GameObject> npcGOList = new List<GameObject>();

        private string title = null;
        private string bildingPicture = null;

        private void Start()
        {
            dataProvider = Convergence.Ask<TavernDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            gameStateChangeCheker = Convergence.Ask<IGameStateChangeChecker>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            bindings = GetComponent<TavernNpcListBindings>();

            dataProvider.LoadNpcListData(NpcListDataLoded);
        }

        protected override void OnDestroy()
        {
            Clear();
            base.OnDestroy();
        }

        private void Clear()
        {
            npcList.ForEach(Destroy);
            npcList.Clear();
            npcGOList.ForEach(Destroy);
            npcGOList.Clear();
        }

        private void NpcListDataLoded(NpcListDataRoot data)
        {
            // Unity's overloaded == catches a window destroyed before the reply arrived.
            if (this == null || gameObject == null) return;

            if (data.Error != "0")
            {
                messageDisplay.ShowMessage(data.Error);
            }
            else
            {
                title = data.Title;
                bildingPicture = data.BldPicture;

                // Drops models and rows from any earlier load before the new ones are built, so a
                // second reply does not duplicate rows.
                Clear();

                foreach (NpcData npcItem in data.NpcCollection)
                {
                    NpcModel newNpcModel = ScriptableObject.CreateInstance<NpcModel>();
                    newNpcModel.Construct(npcItem);
                    npcList.Add(newNpcModel);
                }

                if (npcList.Count == 1 && !npcList[0].BldNpc)
                {
                    NpcModel npc = npcList[0];
                    if (!string.IsNullOrEmpty(npcList[0].Action))
                        dataProvider.LoadNpcAction(npc.Action, delegate(XDocument xDoc) {
                            gameStateChangeCheker.CheckGameStateChange();
                        });
                    else
                        Convergence.Ask<TavernStarter>().ShowDialogListWindow(npc, true);
                }
                else
                {
                    UpdateView();
                    gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
                }
            }
        }

        private void UpdateView()
        {
            // The window title is only replaced when the game model supplied a Title parameter,
            // which ParseUiVars collects.
            if (Convergence.Ask<TavernStarter>().Vars.TryGetValue("Title", out var mainTitle))
                Convergence.Ask<TavernStarter>().MainTitle.text = mainTitle;

            bindings.MainDescription.text = title;

            dataProvider.LoadTextureData(bindings.AvatarBuilding, "locations/bld_picture/" + bildingPicture);

            foreach (NpcModel npc in npcList)
            {
                // If bindings or the prefab references are missing, rows stop being created, and
                // any rows already made are kept.
                if (bindings == null || bindings.NpcItem == null || bindings.NpcGroup == null) return;

                GameObject newNpcButton = Instantiate(bindings.NpcItem,bindings.NpcGroup.transform);
                newNpcButton.GetComponent<TavernNpcItemCompound>().Npc = npc;
                // Rows in a full list are never alone, so the dialog list opened from them keeps
                // its back button.
                newNpcButton.GetComponent<TavernNpcItemCompound>().IsAlone = false;
                npcGOList.Add(newNpcButton);
            }
        }
    }
}
