/*
 * Holds the Inspector-assigned UI references of the letter-writing window so other code can read
 * and drive its controls; it has no logic of its own.
 */
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class MailWriteLetterBindings : MonoBehaviour
    {
        public TextMeshProUGUI Title;

		public TextMeshProUGUI ReceiverTitle;
		public TMP_InputField ReceiverName;
		public Button NameBook;
		public TextMeshProUGUI TopicTitle;
		public TMP_InputField Topic;
		public TMP_InputField LetterText;
		public Scrollbar LetterTextScrollbar;
		public TextMeshProUGUI MoneyTitle;
		/// <summary>
		/// Money is entered through three separate steppers, one each for gold, silver and copper.
		/// </summary>
		public NumericStepper goldNumericStepper;
		public NumericStepper silverNumericStepper;
		public NumericStepper copperNumericStepper;
		public Toggle MoneyCheckBox;
		public TextMeshProUGUI MoneyCheckBoxText;
		public TextMeshProUGUI PlayerMoneyTitle;
		/// <summary>
		/// Player money has two display variants: this bar, and a separate no-money group with its
		/// own title and bar.
		/// </summary>
		public GameObject PlayerMoneyBar;
		public GameObject PlayerNoMoneyGroup;
		public TextMeshProUGUI PlayerNoMoneyTitle;
		public GameObject PlayerNoMoneyBar;
		public TextMeshProUGUI TaxMoneyTitle;
		public GameObject TaxMoneyBar;
		public Button SendButton;
		public TextMeshProUGUI SendButtonText;
		public Button ReturnButton;
		public TextMeshProUGUI ReturnButtonText;
		public TextMeshProUGUI AttachItemsHeader;		
		public GameObject ItemList;
		public Scrollbar ItemListScrollbar;		
		/// <summary>
		/// Separate attached-item objects exist for desktop and mobile layouts.
		/// </summary>
		public GameObject AttachedItemDesktop;
		public GameObject AttachedItemMobile;		
		public Button ClearButton;
		public TextMeshProUGUI ClearButtonText;
	}
}
