/*
 * Holds one item as XmlSerializer reads it from an item element. The data covers many attributes,
 * plus nested elements for cooldown, badge prices, gift, kit, rune, stats, recipe, encrustation,
 * shop text, actions, forbidden reasons, disassemblers and recipes, with IFullItemData views over
 * them. Several numeric attributes come in through string-typed properties whose setters convert
 * the text, turning null or empty into 0, and write the number into a companion property. The Get
 * methods copy nested lists into new interface-typed lists and return an empty list when the
 * nested list is null. Clone gives a shallow copy.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "item")]
    public class FullItemData : IFullItemData
    {
        [XmlAttribute(AttributeName = "is_item")]
        public bool IsItemInstance { get; set; }

        [XmlAttribute(AttributeName = "ts")]
        public string Timestamp { get; set; }

        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "type")]
        public string Type { get; set; }

        #region Cooldown
        /// <summary>
        /// Cooldown is a struct, so when no cooldown element is read it holds default values, not
        /// null.
        /// </summary>
        [XmlElement(ElementName = "cooldown")]
        public Cooldown Cooldown { get; set; }
        /// <summary>
        /// Boxes the Cooldown struct as ICooldownData. Each access therefore hands out a separate
        /// copy, and edits through it do not reach this item.
        /// </summary>
        public ICooldownData CooldownData => Cooldown;
        #endregion

        #region Badge Prices
        [XmlElement(ElementName = "badge_prices")]
        public BadgePrices BadgePrices { get; set; }

        /// <summary>
        /// Builds a new list on every call, and each Badge struct is boxed into it as a copy. When
        /// Badges is null, for example when no badge_prices element was read, the ?. skips the loop
        /// and an empty list is returned.
        /// </summary>
        public List<IBadgeData> GetBadgePricesList()
        {
            List<IBadgeData> badges = new List<IBadgeData>();

            BadgePrices.Badges?.ForEach(badge => badges.Add(badge));
            return badges;
        }
        #endregion

        #region Gift
        /// <summary>
        /// Returns the same Gift reference, which is null when no gift element was read.
        /// </summary>
        public IGiftData GiftData => Gift;

        [XmlElement(ElementName = "gift")]
        public Gift Gift { get; set; }

        #endregion

        #region Kit
        [XmlElement(ElementName = "kit")]
        public KitData Kit { get; set; }
        /// <summary> Текст в Kit </summary>
        public string KitText => Kit?.KitText;
        /// <summary>
        /// Like KitText, this is null when no kit element was read, because Kit is then null and
        /// the ?. stops there.
        /// </summary>
        public string KitId => Kit?.KitId;

        /// <summary>
        /// Kit content is the kit_id attribute plus the kit element's own text.
        /// </summary>
        [XmlRoot(ElementName = "kit")]
        public class KitData
        {
            [XmlAttribute(AttributeName = "kit_id")]
            public string KitId { get; set; }
            [XmlText]
            public string KitText { get; set; }
        }
        #endregion

        #region Rune
        [XmlElement(ElementName = "rune")]
        public Rune Rune { get; set; }
        public IItemRuneData RuneData => Rune;
        #endregion

        #region Properties
        /// <summary>
        /// The properties element is kept as one string, and its content is not parsed here.
        /// </summary>
        [XmlElement(ElementName = "properties")]
        public string Properties { get; set; }
        #endregion

        #region Stats
        /// <summary>
        /// Stats is a struct, so without a stats element it is a default value with a null
        /// StatsList.
        /// </summary>
        [XmlElement(ElementName = "stats")]
        public Stats Stats { get; set; }

        /// <summary>
        /// Same pattern as GetBadgePricesList: a new list each call, each Stat boxed as a copy, and
        /// an empty list when StatsList is null.
        /// </summary>
        public List<IItemStatData> GetStatsList()
        {
            List<IItemStatData> stats = new List<IItemStatData>();
            Stats.StatsList?.ForEach(stat => stats.Add(stat));

            return stats;
        }
        #endregion

        #region Recept
        [XmlElement(ElementName = "recept")]
        public Recept RecipeInfo { get; set; }
        #endregion

        #region Body
        [XmlElement(ElementName = "body")]
        public string Body { get; set; }
        #endregion

        #region Sid
        [XmlElement(ElementName = "sid")]
        public string Sid { get; set; }
        #endregion


        #region attributes
        /// <summary>
        /// Typed numeric attributes such as id and kind are converted by the serializer itself,
        /// which fails on an empty or non-numeric value. The string-backed properties further down
        /// instead accept an empty value as 0.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public long Id { get; set; }
        [XmlAttribute(AttributeName = "kind")]
        public int KindId { get; set; }

        [XmlAttribute(AttributeName = "gives_pet")]
        public string GivesPet { get; set; }

        [XmlAttribute(AttributeName = "art_id")]
        public long ArticuleId { get; set; }
        [XmlAttribute(AttributeName = "shop_item_id")]
        public long ShopItemId { get; set; }
        [XmlAttribute(AttributeName = "expire")]
        public long Expire { get; set; }
        /// <summary>
        /// TypeId
        /// </summary>
        public int TypeId { get; set; }

        private string typeIdString;
        /// <summary>
        /// Receives the type_id attribute and writes TypeId. Null or empty gives 0, "42" gives 42,
        /// and text that is not an int makes Convert.ToInt32 throw: FormatException, or
        /// OverflowException beyond int range.
        /// </summary>
        [XmlAttribute(AttributeName = "type_id")] public string TypeIdString { get => typeIdString; set => TypeId = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value); }
        [XmlAttribute(AttributeName = "bpslot")]
        public string Bpslot { get; set; }
        [XmlAttribute(AttributeName = "cost")]
        public long Cost { get; set; }

        /// <summary>
        /// Filled only through CostWasString from cost_org. It stays 0 when the attribute is absent
        /// or empty.
        /// </summary>
        public long CostWas { get; set; }

        private string costWasString;
        [XmlAttribute(AttributeName = "cost_org")]
        public string CostWasString { get => costWasString; set => CostWas = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt64(value); }

        [XmlAttribute(AttributeName = "cost_real")]
        public long CostReal { get; set; }

        /// <summary>
        /// Set from cost_real_org through CostRealWasString, by the same rule as CostWas.
        /// </summary>
        public long CostRealWas { get; set; }

        private string costRealWasString;
        [XmlAttribute(AttributeName = "cost_real_org")]
        public string CostRealWasString { get => costRealWasString; set => CostRealWas = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt64(value); }

        [XmlAttribute(AttributeName = "cost_teeth")]
        public long CostTeeth { get; set; }
        /// <summary>
        /// Set from cost_teeth_org through CostTeethWasString, by the same rule as CostWas.
        /// </summary>
        public long CostTeethWas { get; set; }

        private string costTeethWasString;
        [XmlAttribute(AttributeName = "cost_teeth_org")]
        public string CostTeethWasString { get => costTeethWasString; set => CostTeethWas = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt64(value); }

        /// <summary>
        /// Set from the amount attribute through AmountString. It is 0 when the attribute is absent
        /// or empty.
        /// </summary>
        public int Amount { get; set; }

        private string amountString;
        [XmlAttribute(AttributeName = "amount")]
        public string AmountString { get => amountString; set => Amount = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value); }

        [XmlAttribute(AttributeName = "flags")]
        public int Flags { get; set; }
        [XmlAttribute(AttributeName = "flags_grp2")]
        public int FlagsGrp2 { get; set; }


        [XmlAttribute(AttributeName = "sharpen_id")]
        public string SharpenId { get; set; }
        [XmlAttribute(AttributeName = "color")]
        public string Color { get; set; }
        [XmlAttribute(AttributeName = "race")]
        public string Race { get; set; }
        /// <summary>
        /// LevelMinimum is read as a string while LevelMaximum is an int attribute, so only the
        /// maximum has to be numeric in the XML.
        /// </summary>
        [XmlAttribute(AttributeName = "level")]
        public string LevelMinimum { get; set; }
        [XmlAttribute(AttributeName = "level_max")]
        public int LevelMaximum { get; set; }
        [XmlAttribute(AttributeName = "obj_type")]
        public string ObjType { get; set; }
        [XmlAttribute(AttributeName = "slots")]
        public string Slots { get; set; }
        public int SlotNumber { get; set; }

        private string slotNumString;
        /// <summary>
        /// Stores the raw text in slotNumString and the parsed value in SlotNumber, so the getter
        /// returns what was read. "3" gives SlotNumber 3, and empty gives 0.
        /// </summary>
        [XmlAttribute(AttributeName = "slot_num")]
        public string SlotNumString { get => slotNumString; set { slotNumString = value; SlotNumber = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value); } }

        public int AdditionalSlotNumber { get; set; }

        private string additionalSlotNumString;
        /// <summary>
        /// Same rule as SlotNumString, applied to the aslot attribute and filling
        /// AdditionalSlotNumber.
        /// </summary>
        [XmlAttribute(AttributeName = "aslot")]
        public string AdditionalSlotNumString { get => additionalSlotNumString; set { additionalSlotNumString = value; AdditionalSlotNumber = String.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value); } }

        [XmlAttribute(AttributeName = "set_id")]
        public string SetId { get; set; }
        /// <summary>
        /// The img attribute lands in PathToForegroundFileFlash here, while img_unity fills
        /// PathToForegroundFile. The platform-specific paths follow as separate attributes.
        /// </summary>
        [XmlAttribute(AttributeName = "img")]
        public string PathToForegroundFileFlash { get; set; }

        [XmlAttribute(AttributeName = "img_unity")]
        public string PathToForegroundFile { get; set; }
        [XmlAttribute(AttributeName = "img_webgl")]
        public string PathToForegroundWebGL { get; set; }
        [XmlAttribute(AttributeName = "img_desktop")]
        public string PathToForegroundDesktop { get; set; }
        [XmlAttribute(AttributeName = "img_android")]
        public string PathToForegroundAndroid { get; set; }
        [XmlAttribute(AttributeName = "img_ios")]
        public string PathToForegroundIos { get; set; }
        [XmlAttribute(AttributeName = "img_back")]
        public string PathToBackgroundFile { get; set; }

        /// <summary>
        /// Strength values stay strings, and no numeric conversion happens here.
        /// </summary>
        [XmlAttribute(AttributeName = "strength_cur")]
        public string StrengthCurrent { get; set; }

        [XmlAttribute(AttributeName = "strength_max")]
        public string StrengthMaximum { get; set; }

        [XmlAttribute(AttributeName = "strength_art")]
        public string StrengthOfArticule { get; set; }
        [XmlAttribute(AttributeName = "strength_cur_base")]
        public string StrengthCurBase { get; set; }
        [XmlAttribute(AttributeName = "clan_lock")]
        public string ClanLock { get; set; }
        [XmlAttribute(AttributeName = "clan_id")]
        public string ClanId { get; set; }
        [XmlAttribute(AttributeName = "link_type_id")]
        public int LinkTypeId { get; set; }
        [XmlAttribute(AttributeName = "link_art_id")]
        public int LinkArtId { get; set; }

        [XmlAttribute(AttributeName = "sort")]
        public long Sort { get; set; }
        [XmlAttribute(AttributeName = "tab")]
        public string Tab { get; set; }

        [XmlAttribute(AttributeName = "destruction")]
        public string Destruction { get; set; }
        /// <summary>
        /// владелец клана
        /// </summary>
        [XmlAttribute(AttributeName = "clan_owner")]
        public string ClanOwner { get; set; }
        [XmlAttribute(AttributeName = "rep_price_crys")]
        public string RepPriceCrys { get; set; }
        [XmlAttribute(AttributeName = "rep_price_arts")]
        public string RepPriceArts { get; set; }
        [XmlAttribute(AttributeName = "rep_full_price_crys")]
        public string RepFullPriceCrys { get; set; }
        [XmlAttribute(AttributeName = "rep_full_price_arts")]
        public string RepFullPriceArts { get; set; }
        [XmlAttribute(AttributeName = "bnschrs")]
        public string Bnschrs { get; set; }
        [XmlAttribute(AttributeName = "bnschrs_id")]
        public string BnschrsId { get; set; }
        [XmlAttribute(AttributeName = "armbnschrs")]
        public string Armbnschrs { get; set; }
        /// <summary>
        /// base_slot is read twice: as an attribute into BaseSlotId and as a child element into
        /// BaseSlotName below. The serializer keeps them apart because one is an attribute and the
        /// other an element.
        /// </summary>
        [XmlAttribute(AttributeName = "base_slot")]
        public int BaseSlotId { get; set; }
        /// <summary>
        /// inc_slot_gem
        /// Слоты для успешных гемов
        /// </summary>
        [XmlAttribute(AttributeName = "inc_slot_gem")]
        public int EncrustationSlotId { get; set; }
        /// <summary>
        /// Предмет на основе которого создавался
        /// </summary>
        [XmlElement(ElementName = "base_slot")]
        public string BaseSlotName { get; set; }
        [XmlAttribute(AttributeName = "lifetime")]
        public string Lifetime { get; set; }
        [XmlAttribute(AttributeName = "impr_max")]
        public string ImprMax { get; set; }
        [XmlAttribute(AttributeName = "notForClan")]
        public int NotForClan { get; set; }
        [XmlAttribute(AttributeName = "clanBonusAllow")]
        public int ClanBonusAllow { get; set; }
        /// <summary>
        /// forbidden is only an int attribute. The reasons themselves come from the forbidden_list
        /// element read into ForbiddenReasons.
        /// </summary>
        [XmlAttribute(AttributeName = "forbidden")]
        public int IsForbidden { get; set; }
        [XmlAttribute(AttributeName = "cnt_usr_items")]
        public int AlreadyHaveThisNumber { get; set; }
        /// <summary>
        /// max_count, max_buy_count and shop_limit are stored as separate int attributes, and this
        /// class does no limit arithmetic with them.
        /// </summary>
        [XmlAttribute(AttributeName = "max_count")]
        public int OnePurchaseAmountLimit { get; set; }
        [XmlAttribute(AttributeName = "max_buy_count")]
        public int AllPurchasesAmountLimit { get; set; }
        [XmlAttribute(AttributeName = "shop_limit")]
        public int PurchasedAmountTowardsLimit { get; set; }
        #endregion

        #region Encrustation
        [XmlElement(ElementName = "incrustation")]
        public Encrustation Encrustation { get; set; }
        /// <summary>
        /// Builds a new list on every call. It is empty when EncrustationDatas is null.
        /// </summary>
        public List<IItemEncrustationData> GetEncrustationDatas()
        {
            List<IItemEncrustationData> datas = new List<IItemEncrustationData>();

            Encrustation.EncrustationDatas?.ForEach(encrustationData => datas.Add(encrustationData));

            return datas;
        }
        #endregion

        #region Inshop
        [XmlElement(ElementName = "inshop")]
        public Inshop Inshop { get; set; }
        public string InshopText => Inshop.Text;
        #endregion

        #region Actions
        [XmlElement(ElementName = "actions")]
        public ItemActions Actions { get; set; }
        /// <summary>
        /// Copies AdditionalActions into a new List&lt;string&gt; through ToList, or returns a new
        /// empty list when it is null. Callers can change the result without touching Actions.
        /// </summary>
        public List<string> GetMainActionsList() => Actions.AdditionalActions?.ToList() ?? new List<string>();

        /// <summary>
        /// Adds each entry of ItemActionsList as IItemActionData to a new list. The result is empty
        /// when ItemActionsList is null.
        /// </summary>
        public List<IItemActionData> GetCustomActionsList()
        {
            List<IItemActionData> itemActions = new List<IItemActionData>();
            Actions.ItemActionsList?.ForEach(action => itemActions.Add(action));
            return itemActions;
        }
        #endregion

        #region Drop Price

        /// <summary>
        /// Kept as raw text from the drop_price element.
        /// </summary>
        [XmlElement(ElementName = "drop_price")]
        public string DropPriceSuffix { get; set; }

        #endregion

        #region Forbidden
        /// <summary>
        /// ForbiddenReasonsList is a struct, so without a forbidden_list element it is a default
        /// value whose List is null.
        /// </summary>
        [XmlElement(ElementName = "forbidden_list")]
        public ForbiddenReasonsList ForbiddenReasons { get; set; }
        /// <summary>
        /// Collects only the Text of each reason and drops Title. A reason without a text element
        /// adds a null entry, and a null List gives an empty result.
        /// </summary>
        public List<string> GetForbiddenMessages()
        {
            List<string> result = new List<string>();

            ForbiddenReasons.List?.ForEach(reason => result.Add(reason.Text));

            return result;
        }
        #endregion

        #region Disassemblers
        [XmlElement(ElementName = "disassemblers")]
        public Disassemblers Disassemblers { get; set; }
        #endregion

        #region Recipes
        [XmlElement(ElementName = "recipes")]
        public Recipes Recipes { get; set; }
        #endregion

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Struct members such as Cooldown, BadgePrices and
        /// Stats are copied, but the lists inside them and class members such as Gift, Kit and
        /// Disassemblers are shared with the original. BornTime is copied, not reset. The cast
        /// always succeeds because this class implements IFullItemData.
        /// </summary>
        public IFullItemData Clone() => MemberwiseClone() as IFullItemData;

        /// <summary>
        /// Set to the local DateTime.Now when the instance is constructed, which for a deserialized
        /// item is when the serializer creates it, unless a value is assigned later. Clone carries
        /// it over.
        /// </summary>
        public DateTime BornTime { get; set; } = DateTime.Now;

    }
}
