/*
 * Drives the window that lists one NPC's dialogs. On Start it fetches its services and asks
 * TavernDataProvider for the dialog list of the Npc id. TavernMainWindowCompound assigns that Npc
 * just after instantiating the window. The reply callback turns each DialogData into a DialogModel
 * and then builds one button per model in UpdateView. Clicking a button goes through the
 * OnSelectDialog event to TavernStarter.ShowDialogWindow, and the back button returns to the NPC
 * list. The models and buttons are owned by this component and destroyed with it.
 */
using com.rensavik.Unity.Converged;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;

namespace ZenbeRix.Tavern.Scripts
{
    public class TavernDialogListCompound : ConvergedMonoBehaviour
    {
        public NpcModel Npc { get; set; }

        /// <summary>
        /// True when the tavern skipped the NPC list because it held a single NPC. In that case
        /// UpdateView can drop the back button and shrink the panel.
        /// </summary>
        public bool IsAlone { get; set; }

        private TavernDataProvider dataProvider;
        private IMessageDisplay messageDisplay;
        private TavernDialogListBindings bindings;
        private IRawLocalizationDataProvider localizations;

        /// <summary>
        /// Created with ScriptableObject.CreateInstance, so each entry has to be destroyed
        /// explicitly rather than left to garbage collection.
        /// </summary>
        private List<DialogModel> dialogsList=new List<DialogModel>();
        private List<GameObject> dialogsGOList = new List<GameObject>();

        private void Start()
        {
            dataProvider = Convergence.Ask<TavernDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            bindings = GetComponent<TavernDialogListBindings>();

            dataProvider.LoadDialogListData(Npc.Id, OnDialogListDataLoaded);
        }

        protected override void OnDestroy()
        {
            Clear();
            base.OnDestroy();
        }

        /// <summary>
        /// Runs from OnDestroy. Besides the lists, it destroys the NpcModel that was handed in, so
        /// the window owns its Npc once it is destroyed.
        /// </summary>
        private void Clear()
        {
            dialogsList.ForEach(Destroy);
            dialogsList.Clear();
            dialogsGOList.ForEach(Destroy);
            dialogsGOList.Clear();
            Destroy(Npc);
        }

        private void OnDialogListDataLoaded(DialogListDataRoot data)
        {
            Debug.Log("Tavern: this is null = " + (this == null).ToString());
            // Unity's overloaded == reports a destroyed component as null. The load can finish
            // after the window has been replaced, and this check stops the callback from touching
            // a dead object.
            if (this == null) return;

            if (data.Error != "0")
            {
                messageDisplay.ShowMessage(data.Error);
                // A failed load shows the server's error text and asks TavernStarter to close the
                // whole tavern, not just this list.
                Convergence.Ask<TavernStarter>().CloseWindow();
            }
            else
            {
                // Only the previous dialog models and buttons are removed here; Npc stays alive for
                // UpdateView and the windows it is passed to.
                dialogsList.ForEach(Destroy);
                dialogsList.Clear();
                dialogsGOList.ForEach(Destroy);
                dialogsGOList.Clear();

                foreach (DialogData dialogItem in data.DialogCollection)
                {
                    DialogModel newDialogModel = ScriptableObject.CreateInstance<DialogModel>();
                    newDialogModel.Construct(dialogItem);
                    dialogsList.Add(newDialogModel);
                }

                UpdateView();
                // Sets the window back to full scale once the content exists.
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        private void UpdateView()
        {
            Debug.Log("Tavern: this is null 2 = " + (this == null).ToString());
            if (this == null) return;

            // MainTitle is the label that TavernMainWindowCompound registered with TavernStarter
            // in its own Start.
            Convergence.Ask<TavernStarter>().MainTitle.text = Npc.Title;
            dataProvider.LoadTextureData(bindings.AvatarImage, "locations/npcs/" + Npc.Graphics);
            bindings.DialogTitleText.text = localizations.GetLocalizedString("tavern.available_quests");

            foreach (DialogModel dialog in dialogsList)
            {
                GameObject newDialogButton = Instantiate(bindings.QuestItem, bindings.QuestsGroup.transform).gameObject;
                TavernDialogItemBindings newDialogItemBinding = newDialogButton.GetComponent<TavernDialogItemBindings>();
                dataProvider.LoadTextureData(newDialogItemBinding.IconImage, "questicons/" + dialog.Icon);
                newDialogItemBinding.TitleLabel.text = dialog.Title;

                // Sizes each button to its title plus 30 units of padding. A title 120 units wide
                // gives a button 150 units wide.
                newDialogButton.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Horizontal,
                    newDialogItemBinding.TitleLabel.preferredWidth + 30f
                );

                newDialogButton.GetComponent<Button>().onClick.RemoveAllListeners();
                // The foreach variable is fresh on each pass in C# 5 and later, so each listener
                // captures its own dialog.
                newDialogButton.GetComponent<Button>().onClick.AddListener(delegate
                {
                    OnSelectDialog?.Invoke(Npc, dialog, IsAlone);
                });
                // Resetting the event and adding one handler leaves exactly one subscriber,
                // however many buttons were built.
                OnSelectDialog = null;
                OnSelectDialog += OnSelectDialogHandler;

                dialogsGOList.Add(newDialogButton);
            }

            Debug.Log("Tavern: this is null 3 = " + (this == null).ToString());
            if (this == null) return;
            Debug.Log("Tavern: bindings.Main is null = " + (bindings.Main == null).ToString());

            // A lone NPC that is not a building NPC gets a 310-unit-tall panel. The back button is
            // only switched on in the other branch.
            if (IsAlone && !Npc.BldNpc && bindings.Main != null)
                bindings.Main.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Vertical,
                    310
                );
            else
            {
                bindings.BackButton.gameObject.SetActive(true);

                bindings.BackButton.onClick.RemoveAllListeners();
                bindings.BackButton.onClick.AddListener(OnBackButtonHandler);
                bindings.BackButtonText.text = localizations.GetLocalizedString("buttons.back");
            }

            // The scroll area only appears past six buttons, so seven dialogs show it and six do
            // not.
            bindings.SlidingArea.SetActive(dialogsGOList.Count > 6);
        }

        /// <summary>
        /// The arguments are the NPC, the chosen dialog and the IsAlone flag, passed on unchanged
        /// to ShowDialogWindow.
        /// </summary>
        public delegate void OnSelectDialogDelegate(NpcModel npcModel, DialogModel dialog, bool alone);
        public event OnSelectDialogDelegate OnSelectDialog;

        private void OnSelectDialogHandler(NpcModel npcModel, DialogModel dialog, bool alone)
        {
            Convergence.Ask<TavernStarter>().ShowDialogWindow(npcModel, dialog, alone);
        }

        private void OnBackButtonHandler()
        {
            Convergence.Ask<TavernStarter>().ShowNpcListWindow();
        }
    }
}
