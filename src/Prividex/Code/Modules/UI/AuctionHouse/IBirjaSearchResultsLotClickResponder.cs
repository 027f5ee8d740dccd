/*
 * Passes a clicked lot model; the new-entry form clears itself and loads it.
 */
namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal interface IBirjaSearchResultsLotClickResponder
    {
        void RespondToLotItemContextButtonClick(Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot.AuctionLotModel lotModel);
    }
}
