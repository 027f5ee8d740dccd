/*
 * Full item record with identity, type, costs, amounts, flags, slots, image paths, strength text,
 * clan and purchase-limit fields, plus lists of stats, actions, encrustations and forbidden
 * messages. Many values are strings or ints here but are declared as ints or bools on IItemModel,
 * so any code moving data into a model has to convert them.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IFullItemData
    {
        bool IsItemInstance { get; }
        string Timestamp { get; }
        string Title { get; }
        string Type { get; }
        ICooldownData CooldownData { get; }
        List<IBadgeData> GetBadgePricesList();
        string KitText { get; }
        string KitId { get; }
        IItemRuneData RuneData { get; }
        string Properties { get; }
        string Body { get; }
        string Sid { get; }
        /// <summary>
        /// Id and Amount are the only settable members, so a record can be renumbered or recounted
        /// without building a new one.
        /// </summary>
        long Id { get; set; }
        int KindId { get; }
        long ArticuleId { get; }
        long ShopItemId { get; }
        DateTime BornTime { get; }
        long Expire { get; }
        int TypeId { get; }
        string Bpslot { get; }
        /// <summary>
        /// Three cost kinds, each followed by a Was value holding the previous cost.
        /// </summary>
        long Cost { get; }
        long CostWas { get; }
        long CostReal { get; }
        long CostRealWas { get; }
        long CostTeeth { get; }
        long CostTeethWas { get; }
        int Amount { get; set; }
        int Flags { get; }
        int FlagsGrp2 { get; }
        string SharpenId { get; }
        string Color { get; }
        string Race { get; }
        /// <summary>
        /// LevelMinimum is a string but LevelMaximum an int; IItemModel declares both as int.
        /// </summary>
        string LevelMinimum { get; }
        int LevelMaximum { get; }
        string ObjType { get; }
        /// <summary>
        /// Slots is a single string here, while IItemModel exposes Slots as an int array.
        /// </summary>
        string Slots { get; }
        int SlotNumber { get; }
        int AdditionalSlotNumber { get; }
        string SetId { get; }
        /// <summary>
        /// Foreground paths exist per target (Flash, WebGL, desktop, Android, iOS) next to the
        /// generic file path.
        /// </summary>
        string PathToForegroundFile { get; }
        string PathToForegroundFileFlash { get; }
        string PathToForegroundWebGL { get; }
        string PathToForegroundDesktop { get; }
        string PathToForegroundAndroid { get; }
        string PathToForegroundIos { get; }
        string PathToBackgroundFile { get; }
        /// <summary>
        /// Strength values are strings; IItemModel exposes durability as ints.
        /// </summary>
        string StrengthCurrent { get; }
        string StrengthMaximum { get; }
        string StrengthOfArticule { get; }
        string StrengthCurBase { get; }
        string ClanLock { get; }
        string ClanId { get; }
        int LinkTypeId { get; }
        int LinkArtId { get; }
        long Sort { get; }
        string Tab { get; }
        string Destruction { get; }
        string ClanOwner { get; }
        string RepPriceCrys { get; }
        string RepPriceArts { get; }
        string RepFullPriceCrys { get; }
        string RepFullPriceArts { get; }
        string Bnschrs { get; }
        string BnschrsId { get; }
        string Armbnschrs { get; }
        int BaseSlotId { get; }
        int EncrustationSlotId { get; }
        string BaseSlotName { get; }
        string Lifetime { get; }
        string ImprMax { get; }
        string InshopText { get; }
        /// <summary>
        /// NotForClan, ClanBonusAllow and IsForbidden are ints and GivesPet is a string, while
        /// IItemModel exposes all four as bools.
        /// </summary>
        int NotForClan { get; }
        int ClanBonusAllow { get; }
        string GivesPet { get; }
        int IsForbidden { get; }
        /// <summary>
        /// Purchase-limit counters, carried as ints into IItemModel members of the same names.
        /// </summary>
        int AlreadyHaveThisNumber { get; }
        int OnePurchaseAmountLimit { get; }
        int AllPurchasesAmountLimit { get; }
        int PurchasedAmountTowardsLimit { get; }
        string DropPriceSuffix { get; }
        IGiftData GiftData { get; }

        /// <summary>
        /// Lists are returned by methods, not properties, while IItemModel exposes the matching
        /// lists as properties.
        /// </summary>
        List<IItemStatData> GetStatsList();
        List<string> GetMainActionsList();
        List<IItemActionData> GetCustomActionsList();

        List<IItemEncrustationData> GetEncrustationDatas();
        List<string> GetForbiddenMessages();

        /// <summary>
        /// Disassemblers, Recipes and Recept are concrete data types from the item data namespace,
        /// not interfaces.
        /// </summary>
        Disassemblers Disassemblers { get; }
        Recipes Recipes { get; }
        Recept RecipeInfo { get; }

        /// <summary>
        /// Returns a separate IFullItemData instance of the same interface type.
        /// </summary>
        IFullItemData Clone();
    }
}
