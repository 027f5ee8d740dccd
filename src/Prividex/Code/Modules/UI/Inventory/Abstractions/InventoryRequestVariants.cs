/*
 * Lists the contexts an inventory can be requested for, set through
 * IInventoryController.RequestVariant.
 */
namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public enum InventoryRequestVariants
    {
        /// <summary>
        /// Values are implicit, with Default at 0 and WholeInventory at 21, so inserting or
        /// reordering members shifts every later number.
        /// </summary>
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
        AuctionCrystals,
        Mail,
        Bank,
        Clan,
        Faction,
        Auction,
        Crystals,
        EnlightingGem,
        Krin,
        FullInventory,
        WholeInventory,
    }
}
