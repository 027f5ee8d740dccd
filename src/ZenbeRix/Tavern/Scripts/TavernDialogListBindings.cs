/*
 * Collects the dialog list's UI references: avatar, title, groups, scrollbar and back button.
 * Serialized private fields let them be linked in the Unity Inspector and saved with the scene or
 * prefab. Getter-only properties let other scripts use them without replacing the links.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    public class TavernDialogListBindings : MonoBehaviour
    {
        [SerializeField] private Image avatarImage;
        [SerializeField] private TextMeshProUGUI dialogTitleText;
        [SerializeField] private GameObject main;
        [SerializeField] private GameObject questsGroup;
        [SerializeField] private GameObject questItem;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private GameObject slidingArea;
        [SerializeField] private Button backButton;
        [SerializeField] private TextMeshProUGUI backButtonText;

        /// <summary>
        /// Each property returns its field unchanged, so a reference left unassigned in the
        /// Inspector compares equal to null for the caller.
        /// </summary>
        public Image AvatarImage => avatarImage;
        public TextMeshProUGUI DialogTitleText => dialogTitleText;
        public GameObject Main => main;
        public GameObject QuestsGroup => questsGroup;
        public GameObject QuestItem => questItem;
        public Scrollbar Scrollbar => scrollbar;
        public GameObject SlidingArea => slidingArea;
        public Button BackButton => backButton;
        public TextMeshProUGUI BackButtonText => backButtonText;
    }
}
