/*
 * References for one contact row: clan and rank icons with hints, the nickname text, which also
 * carries a Button, and a delete button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookItemBindings : MonoBehaviour
    {
        [SerializeField] public Image clanIcon;
        [SerializeField] public Image rankIcon;
        [SerializeField] public TextMeshProUGUI NameText;
        [SerializeField] public Button deleteButton;
    }
}
