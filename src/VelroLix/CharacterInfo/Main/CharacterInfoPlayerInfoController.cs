/*
 * Fills the player info block with the clan (its icon and a link to the clan page), location,
 * region, sentence, online status and invisibility. It then sizes the block's layout element from
 * the rows that are visible and refreshes the row backgrounds. Empty strings are passed to
 * InfoRowCompound as empty, which renders them as dash rows.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.OpenUrlWorkaround;
using VelroLix.Common;
using UnityEngine;
using Color = UnityEngine.Color;
using Object = System.Object;

namespace VelroLix.CharacterInfo.Main
{
    class CharacterInfoPlayerInfoController : PersonalDataControllerBase
    {
        [SerializeField] private InfoRowCompound _clanRow;
        [SerializeField] private InfoRowCompound _locationRow;
        [SerializeField] private InfoRowCompound _regionRow;
        [SerializeField] private InfoRowCompound _statusRow;
        [SerializeField] private InfoRowCompound _invisibilityRow;
        [SerializeField] private InfoRowCompound _sentenceRow;
        [SerializeField] private RectTransform _captionRect;
        [SerializeField] private RectTransform _row1Rect;
        [SerializeField] private RectTransform _row2Rect;
        [SerializeField] private RectTransform _row3Rect;
        [SerializeField] private RectTransform _row4Rect;
        [SerializeField] private RectTransform _row5Rect;
        [SerializeField] private RectTransform _row6Rect;
        [SerializeField] private Color _standardColor; 
        [SerializeField] private Color _greenColor; 
        [SerializeField] private Color _redColor; 
        [SerializeField] private Color _grayColor; 
        [SerializeField] private CharacterInfoLayoutElement _element;
        [SerializeField] private RowsBackgroundManager _bgManager;
        private bool _started;

        internal override void SetModel(UserInfo userInfo)
        {
            base.SetModel(userInfo);
            _clanRow.SetData(userInfo.Clan, _standardColor, string.IsNullOrEmpty(userInfo.Clan), userInfo.ClanIcon);
            // The cast requires the link component to be a MonoBehaviour. It and the pointer
            // cursor are enabled only when there is a clan name, while the URL is always built
            // from ClanId.
            IOpenUrlButtonWorkaround openUrlButton = _clanRow.GetComponentInChildren<IOpenUrlButtonWorkaround>();
            (openUrlButton as MonoBehaviour).enabled = !string.IsNullOrEmpty(userInfo.Clan);
            openUrlButton.SetUrl(NetworkExtensions.FormatUrl($"/claninfo.php?id={userInfo.ClanId}"), "_blank");
            _clanRow.GetComponentInChildren<ArmPointerMouseCursorBehaviour>().enabled = !string.IsNullOrEmpty(userInfo.Clan);
            _locationRow.SetData(userInfo.Position, _standardColor, string.IsNullOrEmpty(userInfo.Position), null);
            _regionRow.SetData(userInfo.Region, _standardColor, string.IsNullOrEmpty(userInfo.Region), null);
            _sentenceRow.SetData(userInfo.Sentence, _standardColor, string.IsNullOrEmpty(userInfo.Sentence), null);
            // The invisibility row is shown only when invisibility is on, and that state later
            // decides whether its height is counted.
            _invisibilityRow.gameObject.SetActive(userInfo.Invisibility);
            if (_started) Start();
            
            // This is set before the height sum, so the sentence row's height counts only when
            // there is a sentence.
            _sentenceRow.gameObject.SetActive(!string.IsNullOrEmpty(userInfo.Sentence));
            // The caption and the first four rows always count, and rows five and six only when
            // active. For example, with a caption of 30, rows of 24, invisibility on and no
            // sentence, the height is 30 + 4*24 + 24 = 150.
            _element.SetHeight(_captionRect.sizeDelta.y + _row1Rect.sizeDelta.y + _row2Rect.sizeDelta.y +
                               _row3Rect.sizeDelta.y + _row4Rect.sizeDelta.y + (_invisibilityRow.gameObject.activeSelf ? _row5Rect.sizeDelta.y : 0f) + 
                               (_sentenceRow.gameObject.activeSelf ? _row6Rect.sizeDelta.y : 0f));
            // Runs after every row's active state is final.
            _bgManager.Manage();
        }

        /// <summary>
        /// Status and invisibility text are set here; SetModel calls this again once Start has run,
        /// so a later model also fills them.
        /// </summary>
        void Start()
        {
            _started = true;
            // If Start runs before any model arrives, the status rows stay unfilled until SetModel
            // calls Start again.
            if (_userInfo == null) return;
            _statusRow.SetData(
                Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString(_userInfo.Status ? "Clan.ClanMembersView_online" : "Clan.ClanMembersView_offline"),
                _userInfo.Status ?  _greenColor : _redColor);
            _invisibilityRow.SetData(
                Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString(_userInfo.Invisibility ? "formManager.on" : "formManager.off"),
                _userInfo.Invisibility ?  _greenColor : _redColor);
        }
    }
}
