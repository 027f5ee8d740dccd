/*
 * Holds the inspector-assigned widgets of one group raid member row and exposes them read-only.
 * The row controller fetches it with GetComponent on the same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidPlayerItemBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _rank;
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private Button _infoButton;
        /// <summary>
        /// The three status objects are toggled together so that at most one of them shows.
        /// </summary>
        [SerializeField] private GameObject _unknownStatus;
        [SerializeField] private GameObject _canceledStatus;
        [SerializeField] private GameObject _acceptedStatus;
        [SerializeField] private Button _inviteButton;
        [SerializeField] private TextMeshProUGUI _inviteButtonLabel;

        public TextMeshProUGUI Rank => _rank;
        public TextMeshProUGUI Name => _name;
        public Button InfoButton => _infoButton;
        public GameObject UnknownStatus => _unknownStatus;
        public GameObject CanceledStatus => _canceledStatus;
        public GameObject AcceptedStatus => _acceptedStatus;
        /// <summary>
        /// Button and ButtonLabel are the invite button and its label under generic names. Each
        /// UpdateView rewrites their text and click handler.
        /// </summary>
        public Button Button => _inviteButton;
        public TextMeshProUGUI ButtonLabel => _inviteButtonLabel;
    }
}
