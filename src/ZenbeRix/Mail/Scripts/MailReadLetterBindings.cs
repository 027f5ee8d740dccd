/*
 * Gathers references to the text, image, button and object components of one UI panel in a single
 * place so other scripts can reach them through this component. It has no behaviour of its own.
 * Every field is public, so Unity serializes it and it can be assigned in the Inspector.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts {
    /// <summary>
    /// As a MonoBehaviour this must sit on a GameObject, and any field left unassigned in the
    /// Inspector compares equal to null at run time.
    /// </summary>
    public class MailReadLetterBindings : MonoBehaviour {
        public TextMeshProUGUI Title;

        public Image SenderGroup;

        public TextMeshProUGUI SenderTitle;

        public Image SenderIcon;

        /// <summary>
        /// Starts as an empty list rather than null, so reading its count before anything is
        /// assigned gives zero.
        /// </summary>
        public List<Sprite> SenderIconSprites = new List<Sprite>();

        public Image SenderStatus;

        /// <summary>
        /// Also starts empty, so indexing it before sprites are assigned throws.
        /// </summary>
        public List<Sprite> SenderStatusSprites = new List<Sprite>();

        public TextMeshProUGUI SenderName;

        public GameObject SenderInfo;

        public Button AnswerButton;

        public TextMeshProUGUI AnswerButtonText;

        public Button SenderAddGroup;

        public TextMeshProUGUI TopicTitle;

        public TextMeshProUGUI Topic;

        public TextMeshProUGUI InfoTimeTitle;

        public TextMeshProUGUI InfoTimeText;

        public TextMeshProUGUI InfoExpireTitle;

        public TextMeshProUGUI InfoExpireText;

        public TextMeshProUGUI AttachedTitle;

        public TextMeshProUGUI LetterText;

        public Button GetButton;

        public TextMeshProUGUI GetButtonText;

        public Button GetAndDeleteButton;

        public TextMeshProUGUI GetAndDeleteButtonText;

        public Button BackLetterButton;

        public TextMeshProUGUI BackLetterButtonText;

        public Button ReturnButton;

        public TextMeshProUGUI ReturnButtonText;

        public GameObject AttachedItemsGroup;

        public GameObject AttachedItemsList;

        public GameObject AttachedItem;

        public GameObject AttachedMoneyGroup;

        public TextMeshProUGUI AttachedMoneyTitle;

        public GameObject AttachedMoneyBar;

        public GameObject TaxMoneyGroup;

        public TextMeshProUGUI TaxMoneyTitle;

        public GameObject TaxMoneyBar;

        public TextMeshProUGUI PlayerMoneyTitle;

        public GameObject PlayerMoneyBar;
    }
}
