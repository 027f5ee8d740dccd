/*
 * Mutable item state that the UI binds to. It is filled through PopulateFromPrimaryData or
 * PopulateFromFullData, whose result IsFullDataSet and OnFullDataSet report, and through separate
 * calls for rune, encrustation and badge data. Views subscribe to the change events instead of
 * polling, and tags are handled by add, check, remove and set calls.
 */
using Prividex.Code.Common.Data.Item;
using System;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemModel
    {
        /// <summary>
        /// Eleven change events; only the properties they name have a dedicated event.
        /// </summary>
        event Action OnPathToForegroundFileChange;
        event Action OnPathToBackgroundFileChange;
        event Action OnAmountChange;
        event Action OnVisualsChange;
        event Action OnOverdrawTextChange;
        event Action OnFullDataSet;
        event Action OnBadgeCostsChange;
        event Action OnHideAmountChange;
        event Action OnOverrideAmountTextChange;
        event Action OnIsGhostChange;
        event Action OnNewMarkChange;
        /// <summary>
        /// Costs are settable, each with a Was counterpart; premiums are decimal, coins and teeth
        /// long, and badge costs int.
        /// </summary>
        long CostCoins { get; set; }
        long CostTeeth { get; set; }
        decimal CostPremiums { get; set; }
        long CostCoinsWas { get; set; }
        long CostTeethWas { get; set; }
        decimal CostPremiumsWas { get; set; }
        int BadgeCost { get; set; }
        int BadgeCostWas { get; set; }
        /// <summary>
        /// IsFullDataSet is read-only, while IsSupplementaryDataOnTheWay can be set by callers.
        /// </summary>
        bool IsFullDataSet { get; }
        bool IsSupplementaryDataOnTheWay { get; set; }
        bool IsItemInstance { get; set; }
        string Timestamp { get; }
        long Id { get; }
        long UserId { get; set; }
        string Title { get; set; }
        List<IBadgeData> BadgePrices { get; }
        /// <summary>
        /// Color is a Unity Color here, against a string in the data records, and rarity is an
        /// ItemTags value.
        /// </summary>
        Color Color { get; }
        ItemTags Rarity { get; }
        long ArticuleId { get; }
        long ShopItemId { get; }
        /// <summary>
        /// Amount is settable and pairs with OnAmountChange.
        /// </summary>
        int Amount { get; set; }
        bool Tradeable { get; }
        bool IsRecipe { get; }
        int Race { get; }
        /// <summary>
        /// Only the generic foreground and background paths have change events; the per-platform
        /// paths do not.
        /// </summary>
        string PathToBackgroundFile { get; }
        string PathToForegroundFile { get; }
        string PathToForegroundFileFlash { get; }
        string PathToForegroundAndroid { get; }
        string PathToForegroundWebGL { get; }
        string PathToForegroundIos { get; }
        string PathToForegroundDesktop { get; }
        /// <summary>
        /// Textures and the video path are settable so loaded assets can be stored on the model.
        /// </summary>
        Texture2D ImageTexture { get; set; }
        Texture2D BackgroundTexture { get; set; }
        string PathToVideo { get; set; }
        int LevelMinimum { get; }
        int LevelMaximum { get; }
        string PropertiesText { get; }
        string BaseSlotType { get; }
        int BaseSlotId { get; }
        int EncrustationSlotId { get; }
        string ItemType { get; }
        ICooldownData CooldownData { get; }
        /// <summary>
        /// ExpirySeconds and Expire are separate long values.
        /// </summary>
        long ExpirySeconds { get; }
        long Expire { get; }
        string KitText { get; }
        string KitId { get; }
        string BnschrsText { get; }
        string BnschrsId { get; }
        string ArmbnschrsText { get; }
        string BodyText { get; }
        string InShopText { get; }
        List<IItemStatData> StatsList { get; }
        string Sid { get; }
        /// <summary>
        /// SlotNumber is settable, while AdditionalSlotNumber is read-only.
        /// </summary>
        int SlotNumber { get; set; }
        int AdditionalSlotNumber { get; }
        string ObjType { get; }
        List<IItemActionData> CustomActionsList { get; }
        List<string> ForbiddenReasonsList { get; }
        List<IItemSocketModel> Sockets { get; }
        IItemRuneModel Rune { get; }
        bool Destruction { get; }
        int TypeId { get; }
        int KindId { get; }
        int LinkTypeId { get; }
        int LinkArtId { get; }

        /// <summary>
        /// SortNumber is settable so lists can reorder models; Slots is an int array and SlotGroup
        /// an ItemSlotGroups value.
        /// </summary>
        long SortNumber { get; set; }
        int[] Slots { get; }
        ItemSlotGroups SlotGroup { get; }

        /// <summary>
        /// Populate calls take the matching data interfaces from this namespace.
        /// </summary>
        void PopulateFromPrimaryData(IPrimaryItemData primaryItemData);
        /// <summary>
        /// Returns an IItemModel, so a call can be chained.
        /// </summary>
        IItemModel PopulateFromFullData(IFullItemData fullItemData);
        IFullItemData GetFullDataCopy();
        void PopulateFromRuneData(IItemRuneData runeData);
        void PopulateFromEncrustationData(IItemEncrustationData encrustationData);
        void PopulateFromBadgeData(IBadgeData badgeData);
        /// <summary>
        /// SetTag combines add and remove with a presence flag; Tab is also an ItemTags value.
        /// </summary>
        void AddTag(ItemTags itemTag);
        bool CheckTag(ItemTags itemTag);
        void RemoveTag(ItemTags itemTag);
        void SetTag(ItemTags itemTag, bool isPresent);
        ItemTags Tab { get; set; }
        string OverdrawText { get; set; }
        /// <summary>
        /// Two clone flavours: CloneUnmodified and CloneCurrentShallow.
        /// </summary>
        IItemModel CloneUnmodified();
        IItemModel CloneCurrentShallow();
        /// <summary>
        /// Equip and unequip permissions are settable, while trash and gift-drop permissions are
        /// read-only.
        /// </summary>
        bool CanBeEquipped { get; set; }
        bool CanBeUnequipped { get; set; }
        bool CanBeTrashed { get; }
        bool CanDropGift { get; }
        /// <summary>
        /// Declared as bools, against int or string fields in IFullItemData.
        /// </summary>
        bool NotForClan { get; }
        bool ClanBonusAllow { get; }
        bool IsForbidden { get; }
        int AlreadyHaveThisNumber { get; }
        int OnePurchaseAmountLimit { get; }
        int AllPurchasesAmountLimit { get; }
        int PurchasedAmountTowardsLimit { get; }
        bool IsGhost { get; set; }
        /// <summary>
        /// Durability values are ints, with a decimal cost factor.
        /// </summary>
        int DurabilityCurrent { get; }
        int DurabilityMaximum { get; }
        int DurabilityOfArticule { get; }
        decimal DurabilityCostFactor { get; }
        IItemGiftInfoModel GiftInfo { get; }
        bool GivesPet { get; }
        string DropPriceSuffix { get; }
        int Lifetime { get; }
        bool IsTextureCompressed { get; set; }
        /// <summary>
        /// Dismantlers is a list of Dismantler, against the Disassemblers type on IFullItemData.
        /// </summary>
        List<Dismantler> Dismantlers { get; }
        List<Recipe> Recipes { get; }
        /// <summary>
        /// HideAmount and OverrideAmountText each pair with their own change event, as does
        /// IsMarkedAsNew with OnNewMarkChange.
        /// </summary>
        bool HideAmount { get; set; }
        string OverrideAmountText { get; set; }
        Recept RecipeInfo { get; }
        bool IsMarkedAsNew { get; set; }
    }
}
