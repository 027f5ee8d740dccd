/*
 * Exposes the widgets of one NPC row to TavernNpcItemCompound through read-only properties over
 * fields assigned in the Unity inspector.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    public class TavernNpcItemBindings : MonoBehaviour
    {
        [SerializeField] private Image avatarImage = null;
        [SerializeField] private Image npcIconBg = null;
        [SerializeField] private Image npcIcon = null;
        [SerializeField] private TextMeshProUGUI nameLabel = null;
        [SerializeField] private TextMeshProUGUI timeTo = null;
        [SerializeField] private Button talkButton = null;
        [SerializeField] private TextMeshProUGUI talkButtonText = null;

        public Image AvatarImage => avatarImage;
        public Image NpcIconBg => npcIconBg;
        public Image NpcIcon => npcIcon;
        public TextMeshProUGUI NameLabel => nameLabel;
        public TextMeshProUGUI TimeTo => timeTo;
        public Button TalkButton => talkButton;
        public TextMeshProUGUI TalkButtonText => talkButtonText;

        /// <summary>
        /// Indexed by quest status minus one, so status 1 uses the first sprite. The list needs at
        /// least as many sprites as the highest status sent.
        /// </summary>
        [SerializeField] private List<Sprite> questIcons = new List<Sprite>();
        public List<Sprite> QuestIcons => questIcons;
    }
}
