/*
 * Inspector references for the name book window that MailNameBookCompound reads: title, Add button
 * and its label, nickname input, the contact container and the desktop and touch contact prefabs.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookBindings : MonoBehaviour
    {
        [SerializeField] public GameObject CommonContainer;
        [SerializeField] public TextMeshProUGUI Title;
        [SerializeField] public GameObject ContactList;
        [SerializeField] public GameObject ContactPrefabDesktop;
        [SerializeField] public GameObject ContactPrefabMobile;
        [SerializeField] public TMP_InputField nickNameInputField;
        [SerializeField] public Button AddButton;
        [SerializeField] public TextMeshProUGUI AddButtonText;
        
    }
}
