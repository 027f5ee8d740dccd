/*
 * Holds the Inspector-assigned references to the frame's buttons, indicator badges, mail-button
 * states and unread-count text, and exposes them through internal read-only properties.
 * FrameController fetches this component from the same GameObject in its Awake, then toggles the
 * objects and wires the buttons from there. Nothing here changes at runtime, so every reference
 * must be set in the Inspector before play, or the controller fails when it first touches it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Frame
{
    public class FrameBindings : MonoBehaviour
    {
        /// <summary>
        /// Every root in this list is shown or hidden together, depending on the current game
        /// state.
        /// </summary>
        [SerializeField] private List<GameObject> buttonsPanelRootElements;
        [SerializeField] private GameObject mailButtonReadState;
        [SerializeField] private GameObject mailButtonUnreadState;
        [SerializeField] private GameObject unreadCountRoot;
        [SerializeField] private GameObject haveTempShopIndicator;
        [SerializeField] private GameObject haveBonusIndicator;
        [SerializeField] private GameObject haveNewsIndicator;
        [SerializeField] private GameObject haveNewItemsIndicator;
        [SerializeField] private GameObject exitButtonRoot;
        [SerializeField] private GameObject refreshButtonRoot;
        /// <summary>
        /// Receives the unread message count as plain text, including "0" when there is no unread
        /// mail.
        /// </summary>
        [SerializeField] private TextMeshProUGUI unreadCountField;
        [SerializeField] private Button shopButton;
        [SerializeField] private Button auctionButton;
        [SerializeField] private Button smithyButton;
        [SerializeField] private Button clansButton;
        [SerializeField] private Button bugButton;
        [SerializeField] private Button playerInfoButton;
        [SerializeField] private Button slotsAndDailyBonusesButton;
        /// <summary>
        /// This button must also carry an EventTrigger component, because the controller adds its
        /// full-screen PointerClick entry there.
        /// </summary>
        [SerializeField] private Button fullScreenButton;

        internal List<GameObject> ButtonsPanelRootElements => buttonsPanelRootElements;
        internal GameObject MailButtonReadState => mailButtonReadState;
        internal GameObject MailButtonUnreadState => mailButtonUnreadState;
        internal GameObject UnreadCountRoot => unreadCountRoot;
        internal GameObject HaveTempShopIndicator => haveTempShopIndicator;
        internal GameObject HaveBonusIndicator => haveBonusIndicator;
        internal GameObject HaveNewsIndicator => haveNewsIndicator;
        internal GameObject HaveNewItemsIndicator => haveNewItemsIndicator;
        internal TextMeshProUGUI UnreadCountField => unreadCountField;
        internal Button ShopButton => shopButton;
        internal Button AuctionButton => auctionButton;
        internal Button SmithyButton => smithyButton;
        internal Button ClansButton => clansButton;
        internal Button BugButton => bugButton;
        internal Button PlayerInfoButton => playerInfoButton;
        internal Button SlotsAndDailyBonusesButton => slotsAndDailyBonusesButton;
        internal Button FullScreenButton => fullScreenButton;
        internal GameObject ExitButtonRoot => exitButtonRoot;
    }
}
