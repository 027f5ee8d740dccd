/*
 * Declares one parameterless callback for objects acting after an auction bid.
 */
namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal interface IAfterAuctionBidResponder
    {
        void RespondAfterAuctionBid();
    }
}
