using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    /// <summary>
    /// One screen of the tavern: a quest dialog of a character, step by step. Each step shows what the character says,
    /// the quest's target and the player's answers; an answer asks the server for the next step. A step that ends the
    /// dialog leaves only the way back to the character's dialogs, and one asking to reload the frame updates the player.
    /// </summary>
    public class TavernDialogCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private Image avatarImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI npcText;
        [SerializeField] private TextMeshProUGUI targetText;
        [SerializeField] private GameObject answersGroup;
        [SerializeField] private Button answerItem;
        [SerializeField] private Button backButton;
        [SerializeField] private TextMeshProUGUI backButtonText;

        public NpcModel Npc { get; set; }

        public DialogModel Dialog { get; set; }

        public bool IsAlone { get; set; }

        private TavernDataProvider dataProvider;
        private IMessageDisplay messageDisplay;
        private IRawLocalizationDataProvider localizations;

        private readonly List<GameObject> answers = new List<GameObject>();

        private void Start()
        {
            dataProvider = Convergence.Ask<TavernDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();

            Convergence.Ask<TavernStarter>().MainTitle.text = Dialog.Title;
            dataProvider.LoadTextureData(avatarImage, "locations/npcs/" + Npc.Graphics);
            backButtonText.text = localizations.GetLocalizedString("buttons.back");
            backButton.onClick.AddListener(OnBackButtonHandler);
            dataProvider.LoadDialogData(Npc.Id, Dialog.Id, -1, OnDialogStepLoaded);
        }

        private void OnDialogStepLoaded(DialogDetailData data)
        {
            // The step may come after the screen was left.
            if (this == null) return;

            if (data.Error != "0")
            {
                messageDisplay.ShowMessage(data.Error);
                return;
            }

            npcText.text = data.Npc;
            targetText.text = data.Target;
            if (!string.IsNullOrEmpty(data.Icon))
                dataProvider.LoadTextureData(iconImage, "questicons/" + data.Icon);

            answers.ForEach(Destroy);
            answers.Clear();
            bool ended = !string.IsNullOrEmpty(data.End) && data.End != "0";
            if (!ended && data.Answers?.AnswerCollection != null)
                foreach (AnswerData answer in data.Answers.AnswerCollection.OrderBy(a => a.Order))
                {
                    Button answerButton = Instantiate(answerItem, answersGroup.transform);
                    answerButton.GetComponentInChildren<TextMeshProUGUI>().text = answer.Answer;
                    answerButton.onClick.AddListener(() => dataProvider.LoadDialogData(Npc.Id, Dialog.Id, answer.Index, OnDialogStepLoaded));
                    answerButton.gameObject.SetActive(true);
                    answers.Add(answerButton.gameObject);
                }

            if (data.ReloadFrame != 0)
                Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
        }

        private void OnBackButtonHandler()
        {
            Convergence.Ask<TavernStarter>().ShowDialogListWindow(Npc, IsAlone);
        }
    }
}
