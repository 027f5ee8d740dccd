/*
 * Holds the Inspector-set references for one player row in a raid group and exposes each through a
 * read-only property. The row combines texts, buttons with hover hints, online and offline icons,
 * status markers and a chat context-menu action emitter. Nothing in this class changes the
 * references, so whoever draws the row reads them here and decides what is visible.
 */
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;
using TMPro;
using VelroLix;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidPlayerItemBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _rank;
        [SerializeField] private TextMeshProUGUI _name;
        /// <summary>
        /// The name's RectTransform is kept separately from its text, so layout code can size the
        /// name without looking it up.
        /// </summary>
        [SerializeField] private RectTransform _nameRectTransform;
        [SerializeField] private Button _privateMsgButton;
        [SerializeField] private AbstractSimpleHintInvoker _privateMsgButtonHint;
        [SerializeField] private GameObject _onlineStatusIcon;
        [SerializeField] private GameObject _offlineStatusIcon;
        [SerializeField] private AbstractSimpleHintInvoker _onlineStatusIconHint;
        [SerializeField] private AbstractSimpleHintInvoker _offlineStatusIconHint;
        [SerializeField] private Button _infoButton;
        [SerializeField] private AbstractSimpleHintInvoker _infoButtonHint;
        /// <summary>
        /// These are three separate status objects; whoever draws the row decides which of them is
        /// active.
        /// </summary>
        [SerializeField] private GameObject _unknownStatus;
        [SerializeField] private GameObject _canceledStatus;
        [SerializeField] private GameObject _acceptedStatus;
        [SerializeField] private Button _inviteButton;
        [SerializeField] private TextMeshProUGUI _inviteButtonLabel;
        [SerializeField] private ChatContextMenuActionReactiveStatelessValue _actionsEmitter;

        public TextMeshProUGUI Rank => _rank;
        public TextMeshProUGUI Name => _name;
        public RectTransform NameRectTransform => _nameRectTransform;
        public Button PrivateMsgButton => _privateMsgButton;
        public AbstractSimpleHintInvoker PrivateMsgButtonHint => _privateMsgButtonHint;
        public GameObject OnlineStatusIcon => _onlineStatusIcon;
        public GameObject OfflineStatusIcon => _offlineStatusIcon;
        public AbstractSimpleHintInvoker OnlineStatusIconHint => _onlineStatusIconHint;
        public AbstractSimpleHintInvoker OfflineStatusIconHint => _offlineStatusIconHint;
        public Button InfoButton => _infoButton;
        public AbstractSimpleHintInvoker InfoButtonHint => _infoButtonHint;
        public GameObject UnknownStatus => _unknownStatus;
        public GameObject CanceledStatus => _canceledStatus;
        public GameObject AcceptedStatus => _acceptedStatus;
        /// <summary>
        /// The invite button and its label are exposed under the shorter names Button and
        /// ButtonLabel.
        /// </summary>
        public Button Button => _inviteButton;
        public TextMeshProUGUI ButtonLabel => _inviteButtonLabel;
        public ChatContextMenuActionReactiveStatelessValue ActionsEmitter => _actionsEmitter;
    }
}
