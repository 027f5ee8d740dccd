/*
 * Int enum of item tags whose values come from explicit anchors with implicit counting between
 * them. Tracing the counts, OwnerBankSafe is 19, the Tab and Rarity run covers 2 to 16 and ends
 * with Expires at 16, and ItemTagsMax is 25.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Item
{
    /// <summary>
    /// Explicit and implicit values interleave: TabYourItems = 2 restarts counting, so Expires is
    /// 19 and none of the assigned values repeat.
    /// </summary>
    public enum ItemTags
    {
        Default,
        OwnerInventory,
        OwnerPaperdoll = 17,
        OwnerBankChest,
        OwnerBankSafe,
        OwnerPet = 21,
        OwnerTempEffects = 24,
        TabYourItems = 2,
        TabProfessionItems,
        TabQuestItems,
        TabMiscItems,
        TabFashionItems,
        TabGiftables,
        TabGiftedItems,
        Rarity1,
        Rarity2,
        Rarity3,
        Rarity4,
        Rarity5,
        Rarity6,
        FilterWholeInventory,
        Expires,
        ContextButton = 20,
        SortMode = 22,
        MayShowActions = 23,
        ItemTagsMax = 25,
        /// <summary>
        /// Counting on from ItemTagsMax gives RARITY_ALL 26, running up to Currency at 39.
        /// </summary>
        RARITY_ALL,
        Item_collection,
        Quest,
        PublicItem,
        IndefiniteItem,
        ClanInventoryItem,
        DuplicateNameSellItem,
        PreventTapHandling,
        WrappedForAuction,
        Notinteractable,
        NotQuickAddableToQuickSlot,
        DontDisplayPvpMarks,
        AT_WINDOW_VIEW,
        Currency,
    }
}
