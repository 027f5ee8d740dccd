/*
 * Names the variants of an inventory request. Default comes first, so it has the value zero and is
 * the value of any field that was never set.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Inventory {
    public enum InventoryRequestVariants {
        Default,
        InventoryAndPaperdoll,
        Trade,
        MailWriteLetter,
        BankWithInventory,
        TownHallClanStorage,
        TownHallClanArtifacts,
        Junkman,
        AuctionCoins,
        CustomDrillingPerformer,
        CustomDrillingCustomer,
        AuctionCrystals
    }
}
