/*
 * Holds scene references for a read-letter view: the title, sender block, topic, time and expiry
 * info, letter text, action buttons with their labels, attached items, and money bars. It has no
 * behavior of its own, so other code reads these fields to fill and wire the view.
 */
using Prividex.Code.Common.GameViews;
using Prividex.Code.Common.GameViews.Bindings;
using Prividex.Code.Common.GameViews.Interfaces;
using Prividex.Code.Modules.LocalizationService.Abstractions;
using Prividex.Code.Modules.PurchaseUIMediator.Abstractions;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
	public class MailReadLetterBindings : MonoBehaviour
	{
		public TextMeshProUGUI Title;
		
		public Image SenderGroup;
		public TextMeshProUGUI SenderTitle;
		public Image SenderIcon;
		public Image SenderStatus;
		public TextMeshProUGUI SenderName;
		public GameObject SenderInfo;
		/// <summary>
		/// Each button is paired with its own text field for the label.
		/// </summary>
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
		
		/// <summary>
		/// Initialized empty so these lists are not null before any sprites are assigned.
		/// </summary>
		public List<Sprite> SenderIconSprites = new List<Sprite>();
		public List<Sprite> SenderStatusSprites = new List<Sprite>();

		public GameObject AttachedItemsGroup;
		public GameObject AttachedItemsList;
		public GameObject AttachedItem;

		/// <summary>
		/// Attached money, tax, and player money each pair a title text with a bar object.
		/// </summary>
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
