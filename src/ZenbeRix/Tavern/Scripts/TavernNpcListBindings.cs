/*
 * Exposes the NPC list window's widgets and row prefab to TavernNpcListCompound through read-only
 * properties over inspector fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    public class TavernNpcListBindings : MonoBehaviour
    {
        [SerializeField] private Image avatarBuilding = null;
        [SerializeField] private TextMeshProUGUI mainDescription = null;

        [SerializeField] private GameObject npcGroup = null;
        [SerializeField] private GameObject npcItem = null;

        public Image AvatarBuilding => avatarBuilding;
        public TextMeshProUGUI MainDescription => mainDescription;
        public GameObject NpcGroup => npcGroup;
        public GameObject NpcItem => npcItem;
    }
}
