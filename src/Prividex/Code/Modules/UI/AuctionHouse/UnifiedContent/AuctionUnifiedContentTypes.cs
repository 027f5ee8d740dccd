/*
 * Numbers the auction view kinds; Unset is zero, the default value of an unassigned field.
 */
namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent
{
    internal enum AuctionUnifiedContentTypes
    {
        Unset = 0,
        AllLots = 1,
        MyBets = 2,
        MyLots = 3,
        FavoriteLots = 4,
        AllBirjaEntries = 5,
        MyBirjaEntries = 6,
        NewBirjaEntry = 7,
    }
}
