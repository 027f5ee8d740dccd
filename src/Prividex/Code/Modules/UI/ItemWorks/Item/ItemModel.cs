/*
 * Holds what the UI shows for one item and what a shop knows about it. One of several Populate
 * methods fills it from rune, encrustation, badge, primary or full item data, and views follow it
 * through change events. Most setters of mutable visual and count properties raise their event
 * only when the value differs, but the amount-text and badge-cost setters raise it on every
 * assignment. PopulateFromFullData turns strings and bit flags into typed fields, builds socket
 * and rune submodels, and raises OnFullDataSet last. The stored full or badge data lets
 * CloneUnmodified rebuild a fresh model, while CloneCurrentShallow copies the current state with
 * shared references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Utils;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    class ItemModel : IItemModel
    {
        /// <summary>
        /// Source for GetFullDataCopy and CloneUnmodified. It stays null when the model was filled
        /// only from badge, rune, encrustation or primary data.
        /// </summary>
        private IFullItemData fullData;
        /// <summary>
        /// Set only by PopulateFromBadgeData. CloneUnmodified falls back to it when fullData is
        /// null.
        /// </summary>
        private IBadgeData badgeData;
        /// <summary>
        /// Holds no duplicates, because AddTag checks Contains before adding. Tags keep insertion
        /// order, and no Populate method removes a tag.
        /// </summary>
        private readonly List<ItemTags> tags = new List<ItemTags>();
        private Texture2D imageTexture;
        private Texture2D backgroundTexture;
        private string pathToBackgroundFile;
        private int amount;
        private string pathToVideo;
        private string overdrawText;
        private bool isFullDataSet;
        /// <summary>
        /// Null until PopulateFromFullData runs. The Sockets property maps null to an empty list.
        /// </summary>
        private List<ItemSocketModel> sockets;
        private List<string> forbiddenReasonsList;
        private ItemRuneModel rune;
        private bool isGhost;
        private bool isMarkedAsNew;
        private bool hideAmount;
        private string overrideAmountText;
        private int badgeCost;
        private int badgeCostWas;
        /// <summary>
        /// Lifetime in seconds. For an item instance it is counted from bornTime; otherwise
        /// ExpirySeconds returns it directly.
        /// </summary>
        private long expire;
        private DateTime bornTime;

        public event Action OnPathToForegroundFileChange;
        public event Action OnPathToBackgroundFileChange;
        public event Action OnAmountChange;
        public event Action OnVisualsChange;
        public event Action OnOverdrawTextChange;
        public event Action OnFullDataSet;
        public event Action OnBadgeCostsChange;
        public event Action OnHideAmountChange;
        public event Action OnOverrideAmountTextChange;
        public event Action OnIsGhostChange;
        public event Action OnNewMarkChange;

        public bool IsItemInstance { get; set; }
        public string Timestamp { get; private set; }
        public long Id { get; private set; }
        public long UserId { get; set; }
        public string Title { get; set; }
        public Color Color { get; private set; }
        public ItemTags Rarity { get; private set; }
        public bool IsTextureCompressed { get; set; }
        public long ArticuleId { get; private set; }
        public long ShopItemId { get; private set; }
        public bool IsSupplementaryDataOnTheWay { get; set; }

        /// <summary>
        /// Gives ENCRUSTATION_MAIN when every slot number is at least 100: {101, 102} gives
        /// ENCRUSTATION_MAIN, and {3, 101} gives ITEM. Enumerable.All is true for an empty array,
        /// so a blank Slots string also gives ENCRUSTATION_MAIN. Slots is assigned only in
        /// PopulateFromFullData.
        /// </summary>
        public ItemSlotGroups SlotGroup => Slots.All(slotNumber => slotNumber >= 100) ? ItemSlotGroups.ENCRUSTATION_MAIN : ItemSlotGroups.ITEM;

        public bool HideAmount
        {
            get => hideAmount;
            set
            {
                hideAmount = value;
                // Unlike the equality-guarded setters further down, this one raises its event even
                // when the value is unchanged.
                OnHideAmountChange?.Invoke();
            }
        }

        public string OverrideAmountText
        {
            get => overrideAmountText;
            set
            {
                overrideAmountText = value;
                OnOverrideAmountTextChange?.Invoke();
            }
        }

        /// <summary>
        /// BadgeCost and BadgeCostWas share OnBadgeCostsChange, so setting both raises it twice.
        /// </summary>
        public int BadgeCost
        {
            get => badgeCost;
            set
            {
                badgeCost = value;
                OnBadgeCostsChange?.Invoke();
            }
        }

        public int BadgeCostWas
        {
            get => badgeCostWas;
            set
            {
                badgeCostWas = value;
                OnBadgeCostsChange?.Invoke();
            }
        }

        /// <summary>
        /// An instance counts down from bornTime + expire against local DateTime.Now. Example: born
        /// 10:00:00, expire 3600, now 10:20:00 gives 2400. The cast drops fractional seconds, and
        /// the result is clamped at 0 once the time has passed. A non-instance reports its
        /// configured expire, with values of 0 or below reported as 0.
        /// </summary>
        public long ExpirySeconds
        {
            get
            {
                if (IsItemInstance)
                {
                    long seconds = (long)(bornTime.AddSeconds(expire) - (DateTime.Now)).TotalSeconds;
                    return seconds < 0 ? 0 : seconds;
                }
                else
                {
                    return expire > 0 ? expire : 0;
                }
            }
        }

        /// <summary>
        /// The raw expire value, unclamped and not counted down.
        /// </summary>
        public long Expire => expire;
        public long CostCoins { get; set; }
        public long CostCoinsWas { get; set; }
        public long CostTeeth { get; set; }
        public long CostTeethWas { get; set; }
        public decimal CostPremiums { get; set; }
        public decimal CostPremiumsWas { get; set; }
        public bool Tradeable { get; private set; }
        public bool IsRecipe { get; private set; }
        public int Race { get; private set; }
        public int LevelMinimum { get; private set; }
        public int LevelMaximum { get; private set; }
        public string PropertiesText { get; private set; }
        public string BaseSlotType { get; private set; }
        public int BaseSlotId { get; private set; }
        public int EncrustationSlotId { get; private set; }
        public string ItemType { get; private set; }
        public ICooldownData CooldownData { get; private set; }
        public string KitText { get; private set; }
        public string KitId { get; private set; }
        public string BnschrsText { get; private set; }
        public string BnschrsId { get; private set; }
        public string ArmbnschrsText { get; private set; }
        public string BodyText { get; private set; }
        public string InShopText { get; private set; }
        public List<IItemStatData> StatsList { get; private set; }
        public string Sid { get; private set; }
        public int SlotNumber { get; set; }
        public int AdditionalSlotNumber { get; private set; }
        public string ObjType { get; private set; }
        public List<IItemActionData> CustomActionsList { get; private set; }
        /// <summary>
        /// Each call builds a new list, so adding to or removing from the result does not change
        /// the model's own sockets.
        /// </summary>
        public List<IItemSocketModel> Sockets => sockets != null ? sockets.ConvertAll(socketModel => (IItemSocketModel)socketModel) : new List<IItemSocketModel>(0);
        public IItemRuneModel Rune => rune;
        public List<IBadgeData> BadgePrices { get; private set; }
        public bool Destruction { get; private set; }
        public int TypeId { get; private set; }
        public int KindId { get; private set; }
        public int LinkTypeId { get; private set; }
        public int LinkArtId { get; private set; }
        public long SortNumber { get; set; }
        public ItemTags Tab { get; set; }

        public int[] Slots { get; private set; }
        public bool CanBeEquipped { get; set; }
        public bool CanBeUnequipped { get; set; }
        public bool CanBeTrashed { get; private set; }
        public bool CanDropGift { get; private set; }
        public bool NotForClan { get; private set; }
        public bool ClanBonusAllow { get; private set; }
        public bool IsForbidden { get; private set; }
        public int AlreadyHaveThisNumber { get; private set; }
        public int OnePurchaseAmountLimit { get; private set; }
        public int AllPurchasesAmountLimit { get; private set; }
        public int PurchasedAmountTowardsLimit { get; private set; }
        public int DurabilityCurrent { get; private set; }
        public int DurabilityMaximum { get; private set; }
        public int DurabilityOfArticule { get; private set; }
        public IItemGiftInfoModel GiftInfo { get; private set; }
        public bool GivesPet { get; private set; }
        public string DropPriceSuffix { get; private set; }
        public int Lifetime { get; private set; }
        public List<Dismantler> Dismantlers { get; private set; }
        public List<Recipe> Recipes { get; private set; }
        public Recept RecipeInfo { get; private set; }

        /// <summary>
        /// OnNewMarkChange fires only on a real transition, so setting the same value again is
        /// silent.
        /// </summary>
        public bool IsMarkedAsNew
        {
            get => isMarkedAsNew;
            set
            {
                if (value != isMarkedAsNew)
                {
                    isMarkedAsNew = value;
                    OnNewMarkChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// When no reasons were set, each read returns a new empty list, so items added to it are
        /// not kept.
        /// </summary>
        public List<string> ForbiddenReasonsList
        {
            get => forbiddenReasonsList ?? new List<string>();
            private set => forbiddenReasonsList = value;
        }

        /// <summary>
        /// Only ever set to true, so OnFullDataSet fires once on the first population. A later
        /// PopulateFromFullData does not raise it again.
        /// </summary>
        public bool IsFullDataSet
        {
            get => isFullDataSet;
            private set
            {
                if (value != isFullDataSet)
                {
                    isFullDataSet = value;
                    OnFullDataSet?.Invoke();
                }
            }
        }

        public bool IsGhost
        {
            get => isGhost;
            set
            {
                if (value != isGhost)
                {
                    isGhost = value;
                    OnIsGhostChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Strings are compared by value, so assigning equal text does not raise
        /// OnOverdrawTextChange.
        /// </summary>
        public string OverdrawText
        {
            get => overdrawText;
            set
            {
                if (value != overdrawText)
                {
                    overdrawText = value;
                    OnOverdrawTextChange?.Invoke();
                }
            }
        }

        public int Amount
        {
            get => amount;
            set
            {
                if (value != amount)
                {
                    amount = value;
                    OnAmountChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Has no event of its own. The Populate methods raise OnPathToForegroundFileChange once,
        /// after every platform path is assigned, so listeners see a consistent set.
        /// </summary>
        public string PathToForegroundFile { get; private set; }
        /// <summary>
        /// The video path shares OnVisualsChange with both textures, so one handler must refresh
        /// every visual.
        /// </summary>
        public string PathToVideo
        {
            get => pathToVideo;
            set
            {
                if (value != pathToVideo)
                {
                    pathToVideo = value;
                    OnVisualsChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Raises its own event on change. In the Populate methods this happens before
        /// OnPathToForegroundFileChange fires.
        /// </summary>
        public string PathToBackgroundFile
        {
            get => pathToBackgroundFile;
            private set
            {
                if (value != pathToBackgroundFile)
                {
                    pathToBackgroundFile = value;
                    OnPathToBackgroundFileChange?.Invoke();
                }
            }
        }

        public Texture2D BackgroundTexture
        {
            get => backgroundTexture;
            set
            {
                if (value != backgroundTexture)
                {
                    backgroundTexture = value;
                    OnVisualsChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// The per-platform foreground paths are stored next to the main path; this model does not
        /// choose among them.
        /// </summary>
        public string PathToForegroundFileFlash { get; private set; }
        public string PathToForegroundWebGL { get; private set; }
        public string PathToForegroundDesktop { get; private set; }
        public string PathToForegroundIos { get; private set; }
        public string PathToForegroundAndroid { get; private set; }

        public Texture2D ImageTexture
        {
            get => imageTexture;
            set
            {
                if (value != imageTexture)
                {
                    imageTexture = value;
                    OnVisualsChange?.Invoke();
                }
            }
        }

        /// <summary>
        /// Fills only identity, title and image paths. FrontImageNameUnity becomes the main
        /// foreground path and FrontImageName the Flash path. IsFullDataSet is not set, so
        /// CloneUnmodified throws on a model filled only by this method.
        /// </summary>
        public void PopulateFromRuneData(IItemRuneData runeData)
        {
            IsItemInstance = runeData.IsItemInstance;
            Timestamp = runeData.Timestamp;
            Title = runeData.Text;
            PathToForegroundFile = runeData.FrontImageNameUnity;
            PathToForegroundFileFlash = runeData.FrontImageName;
            PathToBackgroundFile = runeData.BackImageName;
            PathToForegroundWebGL = runeData.PathToForegroundWebGL;
            PathToForegroundDesktop = runeData.PathToForegroundDesktop;
            PathToForegroundAndroid = runeData.PathToForegroundAndroid;
            PathToForegroundIos = runeData.PathToForegroundIos;
            OnPathToForegroundFileChange?.Invoke();
        }

        /// <summary>
        /// Same mapping as PopulateFromRuneData, plus the slot number.
        /// </summary>
        public void PopulateFromEncrustationData(IItemEncrustationData encrustationData)
        {
            IsItemInstance = encrustationData.IsItemInstance;
            Timestamp = encrustationData.Timestamp;
            Title = encrustationData.Text;
            PathToForegroundFile = encrustationData.FrontImageNameUnity;
            PathToForegroundFileFlash = encrustationData.FrontImageName;
            PathToBackgroundFile = encrustationData.BackImageName;
            PathToForegroundWebGL = encrustationData.PathToForegroundWebGL;
            PathToForegroundDesktop = encrustationData.PathToForegroundDesktop;
            PathToForegroundAndroid = encrustationData.PathToForegroundAndroid;
            PathToForegroundIos = encrustationData.PathToForegroundIos;
            SlotNumber = encrustationData.Slot;
            OnPathToForegroundFileChange?.Invoke();
        }

        /// <summary>
        /// The costs, amount and IsFullDataSet are set after the paths, so their listeners see the
        /// final images. The badge data is kept, so CloneUnmodified rebuilds a badge model from it.
        /// </summary>
        public void PopulateFromBadgeData(IBadgeData badgeData)
        {
            this.badgeData = badgeData;
            IsItemInstance = badgeData.IsItemInstance;
            Timestamp = badgeData.Timestamp;
            Title = badgeData.Title;

            // Accepts HTML color strings such as "#FF8000" or named colors.
            ColorUtility.TryParseHtmlString(badgeData.BadgeColor, out var parsedColor);
            Color = parsedColor;
            BodyText = badgeData.Description;
            // The Flash path and the main foreground path both come from the same badge field.
            PathToForegroundFileFlash = badgeData.PathToForegroundFile;
            PathToForegroundFile = badgeData.PathToForegroundFile;
            PathToBackgroundFile = badgeData.PathToBackgroundFile;
            PathToForegroundWebGL = badgeData.PathToForegroundWebGL;
            PathToForegroundDesktop = badgeData.PathToForegroundDesktop;
            PathToForegroundAndroid = badgeData.PathToForegroundAndroid;
            PathToForegroundIos = badgeData.PathToForegroundIos;
            OnPathToForegroundFileChange?.Invoke();

            // BadgeCostWas is assigned before BadgeCost. After the second OnBadgeCostsChange,
            // listeners can read both values as final.
            BadgeCostWas = badgeData.BadgePriceOrg;
            BadgeCost = badgeData.BadgePrice;
            Amount = badgeData.BadgeAmount;
            IsFullDataSet = true;
            Tradeable = badgeData.Tradeable;
        }

        /// <summary>
        /// A lighter fill than PopulateFromFullData: identity, color, rarity, amount and expiry
        /// only. It is the only method that assigns the Rarity property.
        /// </summary>
        public void PopulateFromPrimaryData(IPrimaryItemData primaryItemData)
        {
            Id = Convert.ToInt64(primaryItemData.Id);
            Title = primaryItemData.Title;

            ColorUtility.TryParseHtmlString(primaryItemData.Color, out var parsedColor);
            Color = parsedColor;

            // The rarity is derived from the parsed color and is also recorded as a tag, so
            // CheckTag can filter by it.
            Rarity = ItemTagsConverter.ColorToRarityTag(Color);
            AddTag(Rarity);

            ArticuleId = primaryItemData.ArticuleId;
            Amount = primaryItemData.Amount;

            bornTime = primaryItemData.BornTime;
            expire = primaryItemData.Expire;

            // The Expires tag is only added here. A later population with expire 0 leaves an
            // earlier Expires tag in place.
            if (expire > 0)
            {
                AddTag(ItemTags.Expires);
            }
        }

        /// <summary>
        /// Overwrites almost every field and returns this, so it can be chained after construction.
        /// IsFullDataSet is raised at the end, so OnFullDataSet listeners see every field filled in.
        /// </summary>
        public IItemModel PopulateFromFullData(IFullItemData fullItemData)
        {
            // Stored first, so GetFullDataCopy and CloneUnmodified work from this exact object.
            fullData = fullItemData;

            // Cleared because the complete data has now arrived.
            IsSupplementaryDataOnTheWay = false;
            IsItemInstance = fullItemData.IsItemInstance;
            Timestamp = fullItemData.Timestamp;
            Id = Convert.ToInt64(fullItemData.Id);
            Title = fullItemData.Title;
            BadgePrices = fullItemData.GetBadgePricesList();

            ColorUtility.TryParseHtmlString(fullItemData.Color, out var parsedColor);
            Color = parsedColor;

            var ColorRarityTag = ItemTagsConverter.ColorToRarityTag(Color);

            // The rarity tag is added, but an earlier rarity tag from a different color is not
            // removed. The Rarity property itself is not updated here.
            if (false == tags.Contains(ColorRarityTag))
            {
                AddTag(ColorRarityTag);
            }


            ArticuleId = fullItemData.ArticuleId;
            ShopItemId = fullItemData.ShopItemId;
            Amount = fullItemData.Amount;

            bornTime = fullItemData.BornTime;
            expire = fullItemData.Expire;

            if (expire > 0 && false == tags.Contains(ItemTags.Expires))
            {
                AddTag(ItemTags.Expires);
            }

            // All foreground paths are set before the single OnPathToForegroundFileChange. The
            // background path then raises its own event.
            PathToForegroundFile = fullItemData.PathToForegroundFile;
            PathToForegroundFileFlash = fullItemData.PathToForegroundFileFlash;
            PathToForegroundWebGL = fullItemData.PathToForegroundWebGL;
            PathToForegroundDesktop = fullItemData.PathToForegroundDesktop;
            PathToForegroundAndroid = fullItemData.PathToForegroundAndroid;
            PathToForegroundIos = fullItemData.PathToForegroundIos;
            OnPathToForegroundFileChange?.Invoke();
            PathToBackgroundFile = fullItemData.PathToBackgroundFile;

            // When bit value 32 of Flags is set, the item is not tradeable. Example: Flags 34
            // gives 34 & 32 = 32, so Tradeable is false. Bit value 131072 of FlagsGrp2 marks a
            // recipe.
            Tradeable = false == Convert.ToBoolean(fullItemData.Flags & 32);
            IsRecipe = Convert.ToBoolean(fullItemData.FlagsGrp2 & 131072);

            // A blank Race gives -1. Convert.ToByte accepts only 0–255 and throws on larger or
            // non-numeric text.
            Race = !string.IsNullOrWhiteSpace(fullItemData.Race) ? Convert.ToByte(fullItemData.Race) : -1;

            // Real-money costs arrive in hundredths, so 1999 becomes 19.99m.
            CostPremiums = fullItemData.CostReal / 100m;
            CostPremiumsWas = fullItemData.CostRealWas / 100m;
            CostCoins = fullItemData.Cost;
            CostCoinsWas = fullItemData.CostWas;
            CostTeeth = fullItemData.CostTeeth;
            CostTeethWas = fullItemData.CostTeethWas;
            // A blank string gives 0; non-numeric text makes Convert.ToInt32 throw a
            // FormatException.
            LevelMinimum = string.IsNullOrWhiteSpace(fullItemData.LevelMinimum) ? 0 : Convert.ToInt32(fullItemData.LevelMinimum);
            LevelMaximum = fullItemData.LevelMaximum;
            ItemType = fullItemData.Type;
            CooldownData = fullItemData.CooldownData;

            TypeId = fullItemData.TypeId;
            KindId = fullItemData.KindId;

            // TryParse leaves 0 on failure, so blank or non-numeric Destruction text gives false.
            int.TryParse(fullItemData.Destruction, out int destructionNumber);
            Destruction = destructionNumber != 0;
            BaseSlotType = fullItemData.BaseSlotName;
            BaseSlotId = fullItemData.BaseSlotId;
            EncrustationSlotId = fullItemData.EncrustationSlotId;
            KitText = fullItemData.KitText;
            KitId = fullItemData.KitId;
            BnschrsText = fullItemData.Bnschrs;
            BnschrsId = fullItemData.BnschrsId;
            ArmbnschrsText = fullItemData.Armbnschrs;
            PropertiesText = fullItemData.Properties;
            BodyText = fullItemData.Body;
            InShopText = fullItemData.InshopText;
            StatsList = fullItemData.GetStatsList();
            Sid = fullItemData.Sid;
            SlotNumber = fullItemData.SlotNumber;
            AdditionalSlotNumber = fullItemData.AdditionalSlotNumber;
            // "1,2,101" becomes [1, 2, 101]. int.Parse tolerates spaces around entries but throws
            // on an empty entry such as "1,,2".
            Slots = string.IsNullOrWhiteSpace(fullItemData.Slots) ? Array.Empty<int>() : Array.ConvertAll(fullItemData.Slots.Split(','), int.Parse);
            ObjType = fullItemData.ObjType;

            NotForClan = Convert.ToBoolean(fullItemData.NotForClan);
            ClanBonusAllow = Convert.ToBoolean(fullItemData.ClanBonusAllow);
            // True only for non-blank text holding a nonzero integer, so "0" gives false.
            GivesPet = false == string.IsNullOrWhiteSpace(fullItemData.GivesPet) && Convert.ToInt32(fullItemData.GivesPet) != 0;

            List<string> mainActionsList = fullItemData.GetMainActionsList();

            // Actions only switch flags on; a flag that is true from earlier population stays
            // true. An unknown action is logged and skipped, not thrown.
            foreach (var action in mainActionsList)
            {
                switch (action)
                {
                    case "dress":
                        CanBeEquipped = true;
                        break;
                    case "undress":
                        CanBeUnequipped = true;
                        break;
                    case "drop":
                        CanBeTrashed = true;
                        break;
                    case "drop_gift":
                        CanDropGift = true;
                        break;
                    default:
                        Debug.LogError($"Item action '{action}' not supported, sorry.");
                        break;
                }
            }

            DropPriceSuffix = fullItemData.DropPriceSuffix;
            CustomActionsList = fullItemData.GetCustomActionsList();



            IsForbidden = Convert.ToBoolean(fullItemData.IsForbidden);
            ForbiddenReasonsList = fullItemData.GetForbiddenMessages();

            // The null-conditional leaves Dismantlers or Recipes null when their container is
            // missing.
            Dismantlers = fullItemData.Disassemblers?.DisassemblersList;
            Recipes = fullItemData.Recipes?.RecipesList;

            RecipeInfo = fullItemData.RecipeInfo;


            // Replaced with a new list each time, one ItemSocketModel per encrustation entry in
            // the same order.
            sockets = new List<ItemSocketModel>();
            List<IItemEncrustationData> incomingSockets = fullItemData.GetEncrustationDatas();
            foreach (IItemEncrustationData eachSocketDatum in incomingSockets)
            {
                ItemSocketModel eachSocketModel = new ItemSocketModel();
                eachSocketModel.SetData(eachSocketDatum);
                sockets.Add(eachSocketModel);
            }

            IItemRuneData itemRunedata = fullItemData.RuneData;
            // A rune model is created only when the rune data has a Unity front image name.
            // Otherwise rune keeps its value, which is null on a fresh model.
            if (itemRunedata?.FrontImageNameUnity != null)
            {
                rune = new ItemRuneModel();
                rune.SetData(fullItemData.RuneData);
            }

            LinkTypeId = fullItemData.LinkTypeId;
            LinkArtId = fullItemData.LinkArtId;
            // A blank Tab leaves the Tab property and the tags unchanged.
            if (false == string.IsNullOrWhiteSpace(fullItemData.Tab))
            {
                Tab = ItemTagsConverter.TabStringToTabTag(fullItemData.Tab);
                AddTag(Tab);
            }

            // GiftInfo is created only when gift data is present, so it may be null.
            if (fullItemData.GiftData != null)
            {
                GiftInfo = new ItemGiftInfoModel();
                GiftInfo.SetData(fullItemData.GiftData);
            }

            AlreadyHaveThisNumber = fullItemData.AlreadyHaveThisNumber;
            OnePurchaseAmountLimit = fullItemData.OnePurchaseAmountLimit;
            AllPurchasesAmountLimit = fullItemData.AllPurchasesAmountLimit;
            PurchasedAmountTowardsLimit = fullItemData.PurchasedAmountTowardsLimit;

            // The strength strings map to the durability values; blank gives 0.
            DurabilityCurrent = string.IsNullOrWhiteSpace(fullItemData.StrengthCurrent) ? 0 : Convert.ToInt32(fullItemData.StrengthCurrent);
            DurabilityMaximum = string.IsNullOrWhiteSpace(fullItemData.StrengthMaximum) ? 0 : Convert.ToInt32(fullItemData.StrengthMaximum);
            DurabilityOfArticule = string.IsNullOrWhiteSpace(fullItemData.StrengthOfArticule) ? 0 : Convert.ToInt32(fullItemData.StrengthOfArticule);

            // Non-numeric or blank Lifetime text gives 0.
            int.TryParse(fullItemData.Lifetime, out var life);
            Lifetime = life;

            // Set last, so OnFullDataSet handlers read fully populated fields.
            IsFullDataSet = true;
            return this;
        }

        /// <summary>
        /// Maximum durability relative to the articule's durability. Example: 50 / 100 gives 0.5.
        /// An articule durability of 0 gives 1, which avoids division by zero.
        /// </summary>
        public decimal DurabilityCostFactor => DurabilityOfArticule > 0 ? (decimal)DurabilityMaximum / DurabilityOfArticule : 1m;

        /// <summary>
        /// Needs a model filled by PopulateFromFullData, since fullData is otherwise null.
        /// </summary>
        public IFullItemData GetFullDataCopy() => fullData.Clone();

        public void AddTag(ItemTags itemTag)
        {
            if (false == tags.Contains(itemTag))
            {
                tags.Add(itemTag);
            }
        }

        /// <summary>
        /// List.Remove drops the first match, which is the only one given AddTag's check; a missing
        /// tag is a no-op.
        /// </summary>
        public void RemoveTag(ItemTags itemTag)
        {
            tags.Remove(itemTag);
        }

        public bool CheckTag(ItemTags itemTag) => tags.Contains(itemTag);

        /// <summary>
        /// Lets callers toggle a tag from a bool without branching themselves.
        /// </summary>
        public void SetTag(ItemTags itemTag, bool isPresent)
        {
            if (isPresent)
            {
                AddTag(itemTag);
            }
            else
            {
                RemoveTag(itemTag);
            }

        }

        /// <summary>
        /// Rebuilds the model from the stored full data (a badge model from its badge data), so tags,
        /// amounts and flags changed later are not carried over.
        /// </summary>
        public IItemModel CloneUnmodified()
        {
            // Both rebuild paths need source data that was stored during a population that set
            // IsFullDataSet.
            if (false == IsFullDataSet)
            {
                throw new Exception(
                    "Cannot comply because this model hasn't yet been initialized with full data, sorry. " +
                    "Please check 'IsFullDataSet' and/or subscribe to 'OnFullDataSet' before trying to clone."
                );
            }

            // A model filled from badge data has no fullData, so it is rebuilt from the stored
            // badge data instead.
            if (fullData == null)
            {
                var badgeModel = new ItemModel();
                badgeModel.PopulateFromBadgeData(badgeData);
                return badgeModel;
            }

            return new ItemModel().PopulateFromFullData(fullData);
        }

        /// <summary>
        /// MemberwiseClone copies field references. The clone shares the tag list, sockets, rune,
        /// lists and event subscribers with the original, so AddTag on the clone also changes the
        /// original.
        /// </summary>
        public IItemModel CloneCurrentShallow() => (IItemModel)this.MemberwiseClone();
    }
}
