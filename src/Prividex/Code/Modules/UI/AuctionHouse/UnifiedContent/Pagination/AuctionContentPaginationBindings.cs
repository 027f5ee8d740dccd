/*
 * Exposes the pagination controls assigned in the editor as read-only properties for the
 * pagination view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Pagination {
    internal class AuctionContentPaginationBindings : MonoBehaviour {
        [SerializeField] private Button firstPageButton;
        [SerializeField] private Button lastPageButton;
        [SerializeField] private Button previousPageButton;
        [SerializeField] private Button nextPageButton;
        /// <summary>
        /// The pagination view hides both prototypes and clones one per page number: the active
        /// prototype for the current page, the inactive one for all others.
        /// </summary>
        [SerializeField] private AuctionNumberedPageButtonBindings inactiveNumberedPageButtonPrototype;
        [SerializeField] private AuctionNumberedPageButtonBindings activeNumberedPageButtonPrototype;
        /// <summary>
        /// Numbered button clones are parented here and destroyed on each redraw.
        /// </summary>
        [SerializeField] private GameObject numberedPageButtonsContainer;

        internal Button FirstPageButton => firstPageButton;
        internal Button LastPageButton => lastPageButton;
        internal Button PreviousPageButton => previousPageButton;
        internal Button NextPageButton => nextPageButton;
        internal AuctionNumberedPageButtonBindings InactiveNumberedPageButtonPrototype => inactiveNumberedPageButtonPrototype;
        internal AuctionNumberedPageButtonBindings ActiveNumberedPageButtonPrototype => activeNumberedPageButtonPrototype;
        internal GameObject NumberedPageButtonsContainer => numberedPageButtonsContainer;
    }
}
