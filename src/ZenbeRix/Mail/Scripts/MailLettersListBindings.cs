/*
 * Inspector-set references for the mail letter list screen, with no logic of its own. It holds:
 * the new letter and NameBook buttons; two filter toggles with labels; a TabGroup with GettedTab
 * and SendedTab; the bulk action buttons; the column header buttons; and the prefabs for list
 * rows.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
	public class MailLettersListBindings : MonoBehaviour
	{
        public TextMeshProUGUI NewLetterButtonText;
        public Button NewLetterButton;
        public Button NameBook;

        public Toggle checkBoxCOD;
        public TextMeshProUGUI checkBoxCODText;

        public Toggle checkBoxAdmin;
		public TextMeshProUGUI checkBoxAdminText;

        public TabGroup TabGroup;
        public Tab GettedTab;
        public Tab SendedTab;

        /// <summary>
        /// Each tab has two labels, one for its active look and one for its inactive look.
        /// </summary>
        public TextMeshProUGUI GettedTabTextActive;
        public TextMeshProUGUI GettedTabTextInactive;
        public TextMeshProUGUI SendedTabTextActive;
        public TextMeshProUGUI SendedTabTextInactive;

        public Button getAllButton;
        public TextMeshProUGUI getAllButtonText;
        public Button getAllAndDeleteButton;
        public TextMeshProUGUI getAllAndDeleteButtonText;
        public Button deleteSenderButton;
        public TextMeshProUGUI deleteSenderButtonText;
        public Toggle selectAllHeaderCheckbox;
        
        /// <summary>
        /// Each column header button comes with a text label and an arrow Image.
        /// </summary>
        public Button timeHeaderButton;
        public TextMeshProUGUI timeHeaderButtonText;
        public Image timeHeaderButtonArrow;
        
        public Button lifeTimeHeaderButton;
        public TextMeshProUGUI lifeTimeHeaderButtonText;
        public Image lifeTimeHeaderButtonArrow;
        
        public Button authorHeaderButton;
        public TextMeshProUGUI authorHeaderButtonText;
        public Image authorHeaderButtonArrow;
        
        public Button topicHeaderButton;
        public TextMeshProUGUI topicHeaderButtonText;
        public Image topicHeaderButtonArrow;

        public GameObject listContent;
        
        /// <summary>
        /// Desktop and mobile each have their own prefab, both for filled rows and for empty rows.
        /// </summary>
        public GameObject listContentItemDesktop;
        public GameObject listContentItemMobile;
        
        public GameObject listContentEmptyItemDesktop;
        public GameObject listContentEmptyItemMobile;
	}
}
