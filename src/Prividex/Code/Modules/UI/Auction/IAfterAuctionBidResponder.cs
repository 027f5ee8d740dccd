/*
 * Lets components react after an auction bid succeeds; the bid dialog calls every registered
 * implementation.
 */
namespace Prividex.Code.Modules.UI.Auction
{
    internal interface IAfterAuctionBidResponder
    {
        void RespondOnAfterAuctionBid();
    }
}
