/*
 * Exposes the text field in which a numbered page button shows its page number.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Pagination {
    internal class AuctionNumberedPageButtonBindings : MonoBehaviour {
        [SerializeField]
        TextMeshProUGUI numberTextField;

        internal TextMeshProUGUI NumberTextField => numberTextField;
    }
}
