/*
 * Holds the Inspector-set scene references for the raid main window and exposes each through a
 * read-only property. GroupRaidMainWindowCompound reads them through its _bindings field. It hides
 * View and the group containers, fills the labels, and adds click listeners to CreateRaidButton
 * and RefreshButton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidMainWindowBindings : MonoBehaviour
    {
        /// <summary>
        /// Hidden at startup by the window's UpdateView; nothing in this class shows it again.
        /// </summary>
        [SerializeField] private GameObject _view;
        [SerializeField] private TextMeshProUGUI _raidName;
        [SerializeField] private Button _createRaidButton;
        [SerializeField] private TextMeshProUGUI _createRaidButtonLabel;
        [SerializeField] private TextMeshProUGUI _raidBusyLabel;
        [SerializeField] private TextMeshProUGUI _raidBusyCount;
        [SerializeField] private GameObject _groupsGameObject;
        [SerializeField] private GameObject _noGroupsGameObject;
        [SerializeField] private TextMeshProUGUI _noGroupsLabel;
        [SerializeField] private GameObject _groupContent;
        [SerializeField] private GroupRaidGroupItemCompound _groupItem;
        [SerializeField] private GameObject _closeButton;
        [SerializeField] private Button _refreshButton;

        public GameObject View => _view;
        public TextMeshProUGUI RaidName => _raidName;
        public Button CreateRaidButton => _createRaidButton;
        public TextMeshProUGUI CreateRaidButtonLabel => _createRaidButtonLabel;
        public TextMeshProUGUI RaidBusyLabel => _raidBusyLabel;
        public TextMeshProUGUI RaidBusyCount => _raidBusyCount;
        public GameObject GroupsGameObject => _groupsGameObject;
        public GameObject NoGroupsGameObject => _noGroupsGameObject;
        public TextMeshProUGUI NoGroupsLabel => _noGroupsLabel;
        public GameObject GroupContent => _groupContent;
        public GroupRaidGroupItemCompound GroupItem => _groupItem;
        public GameObject CloseButton => _closeButton;
        /// <summary>
        /// A Button rather than a GameObject, because the window adds its reload listener to its
        /// onClick.
        /// </summary>
        public Button RefreshButton => _refreshButton;
    }
}
