/*
 * Holds the Inspector-assigned parts of one auction lot row and exposes them read-only to
 * AuctionLotView, which fills and toggles them. Most properties return the serialized reference as
 * is. Item and the two money displays instead look up a component on their GameObject at every
 * access.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot {
    internal class AuctionLotBindings : MonoBehaviour {
        [SerializeField]
        GameObject itemGameObject;
        /// <summary>
        /// Objects shown only on bright rows; SetIsDark turns these off and activeWhileDark on for
        /// dark rows, and does the reverse for bright ones.
        /// </summary>
        [SerializeField]
        List<GameObject> activeWhileBright;
        [SerializeField]
        List<GameObject> activeWhileDark;
        [SerializeField]
        TextMeshProUGUI titleTextField;
        [SerializeField]
        TextMeshProUGUI categoryTextField;
        /// <summary>
        /// The text set here in the prefab is read as a template with %name and %level placeholders
        /// before the view overwrites it; buyerTextField works the same way.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI sellerTextField;
        [SerializeField]
        TextMeshProUGUI levelTextField;
        /// <summary>
        /// Receives the time-left text, which is rewritten whenever the lot's ExpiresInSeconds
        /// changes.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI timeLeftTextField;
        [SerializeField]
        TextMeshProUGUI buyerTextField;
        [SerializeField]
        GameObject bidMoneyDisplay;
        [SerializeField]
        GameObject buyoutMoneyDisplay;
        [SerializeField]
        Button bidButton;
        [SerializeField]
        Button buyoutButton;
        [SerializeField]
        Button removeLotButton;
        [SerializeField]
        Button buyerInfoButton;
        [SerializeField]
        Button sellerInfoButton;
        [SerializeField]
        Button sellerPrivateMessageButton;
        [SerializeField]
        GameObject favoriteToggleRoot;
        [SerializeField]
        Toggle favoriteToggle;
        /// <summary>
        /// Shown by the lot view only for the current user's own lots on the AllLots content.
        /// </summary>
        [SerializeField]
        GameObject redder;

        internal IItem Item => itemGameObject.GetComponent<IItem>();
        internal List<GameObject> ActiveWhileBright => activeWhileBright;
        internal List<GameObject> ActiveWhileDark => activeWhileDark;
        internal TextMeshProUGUI TitleTextField => titleTextField;
        internal TextMeshProUGUI CategoryTextField => categoryTextField;
        internal TextMeshProUGUI SellerTextField => sellerTextField;
        internal TextMeshProUGUI LevelTextField => levelTextField;
        internal TextMeshProUGUI TimeLeftTextField => timeLeftTextField;
        internal TextMeshProUGUI BuyerTextField => buyerTextField;
        /// <summary>
        /// GetComponent runs on each access, so callers that use the display more than once repeat
        /// the lookup.
        /// </summary>
        internal IGeneralMoneyView BidMoneyDisplay => bidMoneyDisplay.GetComponent<IGeneralMoneyView>();
        internal IGeneralMoneyView BuyoutMoneyDisplay => buyoutMoneyDisplay.GetComponent<IGeneralMoneyView>();
        internal Button BidButton => bidButton;
        internal Button BuyoutButton => buyoutButton;
        internal Button RemoveLotButton => removeLotButton;
        internal Button BuyerInfoButton => buyerInfoButton;
        internal Button SellerInfoButton => sellerInfoButton;
        internal Button SellerPrivateMessageButton => sellerPrivateMessageButton;
        internal GameObject Redder => redder;
        internal GameObject FavoriteToggleRoot => favoriteToggleRoot;
        internal Toggle FavoriteToggle => favoriteToggle;
    }
}
