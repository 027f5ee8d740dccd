/*
 * Holds the inspector-assigned clan icon, rank icon, name text and delete button for one contact
 * row.
 */
using Prividex.Code.Common.Interfaces.UI.Hints;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookItemBindings : MonoBehaviour
    {
        public Image clanIcon;
        public Image rankIcon;
        public TextMeshProUGUI NameText;
        public Button deleteButton;
    }
}
