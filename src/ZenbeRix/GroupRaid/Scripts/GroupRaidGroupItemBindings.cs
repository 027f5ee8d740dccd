/*
 * Holds Inspector-assigned references for one raid group entry and exposes them read-only, with no
 * logic of its own. They cover the group name, a ready-check label and count, a player container
 * with a player item, a cost section, six action buttons each paired with a label, a lock object,
 * and a background image with two colors.
 */
using ZenbeRix.Common.Scripts;
using Prividex.Code.Common.Abstractions.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts {
	public class GroupRaidGroupItemBindings : MonoBehaviour {
		[SerializeField] private TextMeshProUGUI _groupName;
		public TextMeshProUGUI GroupName => _groupName;
		[SerializeField] private TextMeshProUGUI _checkReadyLabel;
		public TextMeshProUGUI CheckReadyLabel => _checkReadyLabel;
		[SerializeField] private TextMeshProUGUI _checkReadyCount;
		public TextMeshProUGUI CheckReadyCount => _checkReadyCount;
		[SerializeField] private GameObject _playerContent;
		public GameObject PlayerContent => _playerContent;
		[SerializeField] private GroupRaidPlayerItemCompound _playerItem;
		public GroupRaidPlayerItemCompound PlayerItem => _playerItem;
		/// <summary>
		/// The cost widgets use the same wallet and articule types as the create-group panel in
		/// GroupRaidExtraWindowBindings.
		/// </summary>
		[SerializeField] private GameObject _costGroup;
		public GameObject CostGroup => _costGroup;
		[SerializeField] private TextMeshProUGUI _costLabel;
		public TextMeshProUGUI CostLabel => _costLabel;
		[SerializeField] private AbstractGeneralMoneyView _costWallet;
		public AbstractGeneralMoneyView CostWallet => _costWallet;
		[SerializeField] private CustomArticuleMoneyGroup _costItem;
		public CustomArticuleMoneyGroup CostItem => _costItem;
		/// <summary>
		/// Each action Button below is followed by the text field that holds its caption.
		/// </summary>
		[SerializeField] private Button _joinButton;
		public Button JoinButton => _joinButton;
		[SerializeField] private TextMeshProUGUI _joinButtonLabel;
		public TextMeshProUGUI JoinButtonLabel => _joinButtonLabel;
		[SerializeField] private Button _startReadyCheckButton;
		public Button StartReadyCheckButton => _startReadyCheckButton;
		[SerializeField] private TextMeshProUGUI _startReadyCheckButtonLabel;
		public TextMeshProUGUI StartReadyCheckButtonLabel => _startReadyCheckButtonLabel;
		[SerializeField] private Button _cancelButton;
		public Button CancelButton => _cancelButton;
		[SerializeField] private TextMeshProUGUI _cancelButtonLabel;
		public TextMeshProUGUI CancelButtonLabel => _cancelButtonLabel;
		[SerializeField] private Button _exitButton;
		public Button ExitButton => _exitButton;
		[SerializeField] private TextMeshProUGUI _exitButtonLabel;
		public TextMeshProUGUI ExitButtonLabel => _exitButtonLabel;
		[SerializeField] private Button _startRaidButton;
		public Button StartRaidButton => _startRaidButton;
		[SerializeField] private TextMeshProUGUI _startRaidButtonLabel;
		public TextMeshProUGUI StartRaidButtonLabel => _startRaidButtonLabel;
		[SerializeField] private Button _confirmButton;
		public Button ConfirmButton => _confirmButton;
		[SerializeField] private TextMeshProUGUI _confirmButtonLabel;
		public TextMeshProUGUI ConfirmButtonLabel => _confirmButtonLabel;
		[SerializeField] private GameObject _lockGroup;
		public GameObject LockGroup => _lockGroup;
		[SerializeField] private Image _background;
		public Image Background => _background;
		/// <summary>
		/// These two fields are serialized color values rather than scene references, and because
		/// Color is a struct the getters return copies.
		/// </summary>
		[SerializeField] private Color _playerGroupColor;
		public Color PlayerGroupColor => _playerGroupColor;
		[SerializeField] private Color _nonPlayerGroupColor;
		public Color NonPlayerGroupColor => _nonPlayerGroupColor;
	}
}
