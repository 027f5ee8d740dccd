/*
 * Lot sets an auction content view can show; Unset, value zero, is the default.
 */
namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent
{
    internal enum AuctionUnifiedContentTypes
    {
        Unset,
        AllLots,
        MyBets,
        MyLots,
        FavoriteLots,
    }
}
