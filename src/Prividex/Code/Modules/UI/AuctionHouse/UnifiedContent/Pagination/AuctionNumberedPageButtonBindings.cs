/*
 * Gives the pagination view the number label and the button of one numbered page button clone.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Pagination {
    internal class AuctionNumberedPageButtonBindings : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI numberTextField;
        [SerializeField] private Button buttonItself;

        internal TextMeshProUGUI NumberTextField => numberTextField;
        internal Button ButtonItself => buttonItself;
    }
}
