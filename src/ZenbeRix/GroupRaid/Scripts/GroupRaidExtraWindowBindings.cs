/*
 * Holds Inspector-assigned references to the widgets of a group raid extra window and exposes each
 * through a read-only property, with no logic of its own. The references form three panels: a
 * create-group panel with the raid name, started-groups count, cost display and open and closed
 * create buttons; a ready-check panel with a title, description and close button; and a
 * looking-for-players panel with a title, description, exit button and cancel button.
 * GroupRaidExtraWindowCompound reads these properties to fill texts, switch panels on and off, and
 * attach click listeners.
 */
using ZenbeRix.Common.Scripts;
using Prividex.Code.Common.Abstractions.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts {
	public class GroupRaidExtraWindowBindings : MonoBehaviour {
		/// <summary>
		/// Root of the create-group panel; the compound hides it in Start and turns it on only in
		/// GroupMode.
		/// </summary>
		[SerializeField] private GameObject _createGroupView;
		public GameObject CreateGroupView => _createGroupView;
		[SerializeField] private TextMeshProUGUI _raidName;
		public TextMeshProUGUI RaidName => _raidName;
		[SerializeField] private TextMeshProUGUI _createGroupLabel;
		public TextMeshProUGUI CreateGroupLabel => _createGroupLabel;
		[SerializeField] private TextMeshProUGUI _startedGroupsLabel;
		public TextMeshProUGUI StartedGroupsLabel => _startedGroupsLabel;
		/// <summary>
		/// Receives text of the form busy/full built from the groups model, for example 3/10.
		/// </summary>
		[SerializeField] private TextMeshProUGUI _startedGroupsCount;
		public TextMeshProUGUI StartedGroupsCount => _startedGroupsCount;
		[SerializeField] private TextMeshProUGUI _costLabel;
		public TextMeshProUGUI CostLabel => _costLabel;
		[SerializeField] private AbstractGeneralMoneyView _costWallet;
		public AbstractGeneralMoneyView CostWallet => _costWallet;
		/// <summary>
		/// Shown only when the groups model has a price articule id, and the compound then fills
		/// its count and item model.
		/// </summary>
		[SerializeField] private CustomArticuleMoneyGroup _costItem;
		public CustomArticuleMoneyGroup CostItem => _costItem;
		[SerializeField] private Button _createOpenGroupButton;
		public Button CreateOpenGroupButton => _createOpenGroupButton;
		[SerializeField] private TextMeshProUGUI _createOpenGroupButtonLabel;
		public TextMeshProUGUI CreateOpenGroupButtonLabel => _createOpenGroupButtonLabel;
		/// <summary>
		/// Clicking this button sends the create request with the invisible flag, while the open
		/// button sends it without that flag.
		/// </summary>
		[SerializeField] private Button _createCloseGroupButton;
		public Button CreateCloseGroupButton => _createCloseGroupButton;
		[SerializeField] private TextMeshProUGUI _createCloseGroupButtonLabel;
		public TextMeshProUGUI CreateCloseGroupButtonLabel => _createCloseGroupButtonLabel;
		[SerializeField] private GameObject _checkReadyView;
		public GameObject CheckReadyView => _checkReadyView;
		[SerializeField] private TextMeshProUGUI _checkReadyTitle;
		public TextMeshProUGUI CheckReadyTitle => _checkReadyTitle;
		[SerializeField] private TextMeshProUGUI _checkReadyDescription;
		public TextMeshProUGUI CheckReadyDescription => _checkReadyDescription;
		/// <summary>
		/// Wired to the compound's close handler, which hides the popup in WindowMode and otherwise
		/// closes the UI instance.
		/// </summary>
		[SerializeField] private Button _checkReadyCloseButton;
		public Button CheckReadyCloseButton => _checkReadyCloseButton;
		[SerializeField] private TextMeshProUGUI _checkReadyCloseButtonLabel;
		public TextMeshProUGUI CheckReadyCloseButtonLabel => _checkReadyCloseButtonLabel;
		/// <summary>
		/// Turned off in the compound's Start together with the other two panels.
		/// </summary>
		[SerializeField] private GameObject _lookingForPlayersView;
		public GameObject LookingForPlayersView => _lookingForPlayersView;
		[SerializeField] private TextMeshProUGUI _lookingForPlayersTitle;
		public TextMeshProUGUI LookingForPlayersTitle => _lookingForPlayersTitle;
		[SerializeField] private TextMeshProUGUI _lookingForPlayersDescription;
		public TextMeshProUGUI LookingForPlayersDescription => _lookingForPlayersDescription;
		[SerializeField] private Button _lookingForPlayersExitButton;
		public Button LookingForPlayersExitButton => _lookingForPlayersExitButton;
		[SerializeField] private TextMeshProUGUI _lookingForPlayersExitButtonLabel;
		public TextMeshProUGUI LookingForPlayersExitButtonLabel => _lookingForPlayersExitButtonLabel;
		[SerializeField] private Button _lookingForPlayersCancelButton;
		public Button LookingForPlayersCancelButton => _lookingForPlayersCancelButton;
		[SerializeField] private TextMeshProUGUI _lookingForPlayersCancelButtonLabel;
		public TextMeshProUGUI LookingForPlayersCancelButtonLabel => _lookingForPlayersCancelButtonLabel;
	}
}
