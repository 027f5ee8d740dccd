/*
 * Holds the inspector-assigned references of the pet paperdoll screen and exposes each one through
 * a read-only property, so other code can fill the view without touching the fields. It has no
 * behaviour of its own. It groups the header labels, six equipment slots, the food and energy
 * progress widgets, three tab labels, and list containers with row templates.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Pet.Scripts
{
    public class PetPaperdollBindings : MonoBehaviour
    {
        /// <summary>
        /// Every field is set in the Unity inspector; one left empty stays null and only fails
        /// where a caller uses it.
        /// </summary>
        [SerializeField] private GameObject content;
        [SerializeField] private TextMeshProUGUI leveLabel;
        [SerializeField] private TextMeshProUGUI nameLabel;
        [SerializeField] private Button infoButton;
        /// <summary>
        /// Six equipment slot objects, one per body part, each exposed under the matching
        /// capitalized property below.
        /// </summary>
        [SerializeField] private GameObject helmetSlot;
        [SerializeField] private GameObject leashSlot;
        [SerializeField] private GameObject armorSlot;
        [SerializeField] private GameObject tailSlot;
        [SerializeField] private GameObject pawsSlot;
        [SerializeField] private GameObject clawsSlot;
        /// <summary>
        /// Food and energy each have a group object, an icon, a bar image and a text label, exposed
        /// under the same names.
        /// </summary>
        [SerializeField] private GameObject foodProgressGroup;
        [SerializeField] private GameObject energyPogressGroup;
        [SerializeField] private Image avatarImg;
        [SerializeField] private Image foodIcon;
        [SerializeField] private Image energyIcon;
        [SerializeField] private Image foodProgressBar;
        [SerializeField] private Image energyPogressBar;
        [SerializeField] private TextMeshProUGUI foodProgressLabel;
        [SerializeField] private TextMeshProUGUI energyPogressLabel;
        [SerializeField] private TextMeshProUGUI infoTabLabel;
        [SerializeField] private TextMeshProUGUI abilitiesTabLabel;
        [SerializeField] private TextMeshProUGUI foodTabLabel;
        /// <summary>
        /// Info and abilities each pair a list container with a row template object, while food has
        /// only a container.
        /// </summary>
        [SerializeField] private GameObject infoListContent;
        [SerializeField] private GameObject infoListItem;
        [SerializeField] private GameObject abilitiesListContent;
        [SerializeField] private GameObject abilitiesListItem;
        [SerializeField] private GameObject foodListContent;

        /// <summary>
        /// These properties only return the stored references; they never create or check them, so
        /// callers get null for any reference missing in the inspector.
        /// </summary>
        public GameObject Content => content;
        public TextMeshProUGUI LeveLabel => leveLabel;
        public TextMeshProUGUI NameLabel => nameLabel;
        public Button InfoButton => infoButton;
        public GameObject HelmetSlot => helmetSlot;
        public GameObject LeashSlot => leashSlot;
        public GameObject ArmorSlot => armorSlot;
        public GameObject TailSlot => tailSlot;
        public GameObject PawsSlot => pawsSlot;
        public GameObject ClawsSlot => clawsSlot;
        public GameObject FoodProgressGroup => foodProgressGroup;
        public GameObject EnergyPogressGroup => energyPogressGroup;
        public Image AvatarImg => avatarImg;
        public Image FoodIcon => foodIcon;
        public Image EnergyIcon => energyIcon;
        public Image FoodProgressBar => foodProgressBar;
        public Image EnergyPogressBar => energyPogressBar;
        public TextMeshProUGUI FoodProgressLabel => foodProgressLabel;
        public TextMeshProUGUI EnergyPogressLabel => energyPogressLabel;
        public TextMeshProUGUI InfoTabLabel => infoTabLabel;
        public TextMeshProUGUI AbilitiesTabLabel => abilitiesTabLabel;
        public TextMeshProUGUI FoodTabLabel => foodTabLabel;
        public GameObject InfoListContent => infoListContent;
        public GameObject InfoListItem => infoListItem;
        public GameObject AbilitiesListContent => abilitiesListContent;
        public GameObject AbilitiesListItem => abilitiesListItem;
        public GameObject FoodListContent => foodListContent;
    }
}
