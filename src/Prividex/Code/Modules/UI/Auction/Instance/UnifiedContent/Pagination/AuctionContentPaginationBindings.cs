/*
 * Holds the Inspector-assigned pagination controls for AuctionContentPaginationView. The two
 * numbered-button objects are templates. The view hides them in Awake and clones the active one
 * for the current page and the inactive one for the other pages into numberedPageButtonsContainer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Pagination {
    internal class AuctionContentPaginationBindings : MonoBehaviour {
        [SerializeField]
        Button firstPageButton;
        [SerializeField]
        Button lastPageButton;
        [SerializeField]
        Button previousPageButton;
        [SerializeField]
        Button nextPageButton;
        /// <summary>
        /// Must carry a Button and an AuctionNumberedPageButtonBindings, which the view looks up on
        /// each clone.
        /// </summary>
        [SerializeField]
        GameObject inactiveNumberedPageButtonPrototype;
        [SerializeField]
        GameObject activeNumberedPageButtonPrototype;
        [SerializeField]
        GameObject numberedPageButtonsContainer;

        internal Button FirstPageButton => firstPageButton;
        internal Button LastPageButton => lastPageButton;
        internal Button PreviousPageButton => previousPageButton;
        internal Button NextPageButton => nextPageButton;
        internal GameObject InactiveNumberedPageButtonPrototype => inactiveNumberedPageButtonPrototype;
        internal GameObject ActiveNumberedPageButtonPrototype => activeNumberedPageButtonPrototype;
        internal GameObject NumberedPageButtonsContainer => numberedPageButtonsContainer;
    }
}
