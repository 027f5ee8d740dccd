/*
 * Maps the town hall's XML replies onto classes that XmlSerializer fills. Each reply is read into
 * one of the root classes, which nest the member, list and default-picture classes. All four root
 * classes take the same element name, root, so the XML alone does not choose the class; the type
 * the caller deserializes into does. Every lobby value is kept as a string, while the registration
 * entry's state, price, money and link ids are ints parsed during the read. An absent element or
 * attribute leaves its property at its initial value: null for most, 0 for an int, and an empty
 * list in the two member lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.TownHall.Scripts
{
    /// <summary>
    /// The town hall's replies (xml/heraldxml.php): the clan's lobby (its members by grade, money, fees and debts), the
    /// clan registration entry, and the coffers' payers and debtors lists. Numbers the models parse come as text.
    /// </summary>
    public static class TownHallXmlStructures
    {
        /// <summary>
        /// Attributes of the root element carry the clan's title, times, counts, prices, money,
        /// fees and debts, and its child elements hold the members by grade; for example &lt;root
        /// title="T" clanMoney="250"&gt;&lt;chief id="7" nick="N"/&gt;&lt;/root&gt; gives Title
        /// "T", ClanMoney "250" and a ClanChief with Id "7", while ClanUsers stays null.
        /// </summary>
        [XmlRoot(ElementName = "root")]
        public class TownHallLobbyDataRoot
        {
            /// <summary>
            /// Null when the reply has no users element; an empty users element gives a ClanUsers
            /// whose list is empty.
            /// </summary>
            [XmlElement(ElementName = "users")] public ClanUsers ClanUsers { get; set; }
            [XmlElement(ElementName = "chief")] public ClanUser ClanChief { get; set; }
            [XmlElement(ElementName = "creator")] public ClanUser ClanCreator { get; set; }
            [XmlElement(ElementName = "assistants")] public ClanAssistants ClanAssistants { get; set; }
            /// <summary>
            /// Every lobby attribute stays text, so a bad value such as maxUsersCount="x" does not
            /// make the read fail here, unlike the registration entry's int attributes.
            /// </summary>
            [XmlAttribute(AttributeName = "title")] public string Title { get; set; }
            [XmlAttribute(AttributeName = "url")] public string Url { get; set; }
            [XmlAttribute(AttributeName = "type")] public string Type { get; set; }
            [XmlAttribute(AttributeName = "id")] public string Id { get; set; }
            [XmlAttribute(AttributeName = "icon")] public string Icon { get; set; }
            [XmlAttribute(AttributeName = "etime")] public string Etime { get; set; }
            [XmlAttribute(AttributeName = "timestamp")] public string Timestamp { get; set; }
            [XmlAttribute(AttributeName = "clanGrade")] public string ClanGrade { get; set; }
            [XmlAttribute(AttributeName = "ctime")] public string Ctime { get; set; }
            [XmlAttribute(AttributeName = "liderChange")] public string LiderChange { get; set; }
            [XmlAttribute(AttributeName = "maxUsersCount")] public string MaxUsersCount { get; set; }
            [XmlAttribute(AttributeName = "currentUsersCount")] public string CurrentUsersCount { get; set; }
            [XmlAttribute(AttributeName = "maxBuyCount")] public string MaxBuyCount { get; set; }
            [XmlAttribute(AttributeName = "currentBuyCount")] public string CurrentBuyCount { get; set; }
            [XmlAttribute(AttributeName = "buyClanSlotPrice")] public string BuyClanSlotPrice { get; set; }
            [XmlAttribute(AttributeName = "buttonBuyAvailable")] public string ButtonBuyAvailable { get; set; }
            [XmlAttribute(AttributeName = "price")] public string Price { get; set; }
            [XmlAttribute(AttributeName = "userMoney")] public string UserMoney { get; set; }
            [XmlAttribute(AttributeName = "userMoneyReal")] public string UserMoneyReal { get; set; }
            [XmlAttribute(AttributeName = "userMoneyTeeth")] public string UserMoneyTeeth { get; set; }
            [XmlAttribute(AttributeName = "clanMoney")] public string ClanMoney { get; set; }
            [XmlAttribute(AttributeName = "clanMoneyReal")] public string ClanMoneyReal { get; set; }
            [XmlAttribute(AttributeName = "clanMoneyEntFee")] public string ClanEntranceMoneyFee { get; set; }
            [XmlAttribute(AttributeName = "clanMoneyRealEntFee")] public string ClanEntranceMoneyRealFee { get; set; }
            [XmlAttribute(AttributeName = "clanMoneyMonFee")] public string ClanMonthlyMoneyFee { get; set; }
            [XmlAttribute(AttributeName = "clanMoneyRealMonFee")] public string ClanMonthlyMoneyRealFee { get; set; }
            [XmlAttribute(AttributeName = "clanLastFeesChanges")] public string ClanLastFeesChanges { get; set; }
            [XmlAttribute(AttributeName = "clanFeesChangesDelay")] public string ClanFeesChangesDelay { get; set; }
            [XmlAttribute(AttributeName = "moneyDebt")] public string MoneyDebt { get; set; }
            [XmlAttribute(AttributeName = "moneyRealDebt")] public string MoneyRealDebt { get; set; }
            [XmlAttribute(AttributeName = "moneyDebtPrepayment")] public string MoneyDebtPrepayment { get; set; }
            [XmlAttribute(AttributeName = "moneyRealDebtPrepayment")] public string MoneyRealDebtPrepayment { get; set; }
            [XmlAttribute(AttributeName = "currWarehouseSlots")] public string CurrWarehouseSlots { get; set; }
            [XmlAttribute(AttributeName = "currWarehouseSlotPrice")] public string CurrWarehouseSlotPrice { get; set; }
            [XmlAttribute(AttributeName = "flags")] public string Flags { get; set; }
        }

        public class ClanUsers
        {
            /// <summary>
            /// XmlElement on a list reads each user child straight into it with no extra wrapper,
            /// so &lt;users&gt;&lt;user id="1"/&gt;&lt;user id="2"/&gt;&lt;/users&gt; gives two
            /// ClanUser entries in document order; the initializer keeps the list empty, not null,
            /// when there is no user child.
            /// </summary>
            [XmlElement(ElementName = "user")] public List<ClanUser> ClanUser { get; set; } = new List<ClanUser>();
        }

        public class ClanAssistants
        {
            /// <summary>
            /// Reads the same user elements as ClanUsers, so an assistant carries the same fields,
            /// debts included.
            /// </summary>
            [XmlElement(ElementName = "user")] public List<ClanUser> ClanAssistant { get; set; } = new List<ClanUser>();
        }

        /// <summary>
        /// One member as an attribute-only element; the same shape serves the users list, the
        /// chief, the creator and the assistants, and its debts stay text.
        /// </summary>
        public class ClanUser
        {
            [XmlAttribute(AttributeName = "id")] public string Id { get; set; }
            [XmlAttribute(AttributeName = "nick")] public string Nick { get; set; }
            [XmlAttribute(AttributeName = "rankTitle")] public string RankTitle { get; set; }
            [XmlAttribute(AttributeName = "rankIcon")] public string RankIcon { get; set; }
            [XmlAttribute(AttributeName = "userMoneyDebt")] public string UserMoneyDebt { get; set; }
            [XmlAttribute(AttributeName = "userMoneyRealDebt")] public string UserMoneyRealDebt { get; set; }
            [XmlAttribute(AttributeName = "gender")] public string Gender { get; set; }
        }

        /// <summary>The clan registration entry: its texts, state, times, pictures and price.</summary>
        [XmlRoot(ElementName = "root")]
        public class TownHallRegistrationDataRoot
        {
            /// <summary>
            /// Unlike the lobby, the registration entry's texts are child elements, read as each
            /// element's text content, while its state, times, pictures and price are attributes.
            /// </summary>
            [XmlElement(ElementName = "title")] public string Title { get; set; }
            [XmlElement(ElementName = "description")] public string Description { get; set; }
            [XmlElement(ElementName = "statute")] public string Statute { get; set; }
            [XmlElement(ElementName = "url")] public string Url { get; set; }
            [XmlElement(ElementName = "usr_notes")] public string UsrNotes { get; set; }
            [XmlElement(ElementName = "adm_notes")] public string AdmNotes { get; set; }
            /// <summary>
            /// State, Price and UserMoney are parsed as ints while the reply is read: an attribute
            /// left out gives 0, but an empty or non-numeric value such as state="" makes the whole
            /// deserialization throw.
            /// </summary>
            [XmlAttribute(AttributeName = "state")] public int State { get; set; }
            [XmlAttribute(AttributeName = "ctime")] public string Ctime { get; set; }
            [XmlAttribute(AttributeName = "stime")] public string Stime { get; set; }
            [XmlAttribute(AttributeName = "wtime")] public string Wtime { get; set; }
            [XmlAttribute(AttributeName = "icon")] public string Icon { get; set; }
            [XmlAttribute(AttributeName = "graphics")] public string Graphics { get; set; }
            [XmlAttribute(AttributeName = "def_icon")] public string DefIcon { get; set; }
            [XmlAttribute(AttributeName = "def_graphics")] public string DefGraphics { get; set; }
            [XmlAttribute(AttributeName = "price")] public int Price { get; set; }
            [XmlAttribute(AttributeName = "user_money")] public int UserMoney { get; set; }
            /// <summary>
            /// The defaults come as three nested elements; each stays null when its element is
            /// absent.
            /// </summary>
            [XmlElement(ElementName = "default_texts")] public DefaultTexts DefaultTexts { get; set; }
            [XmlElement(ElementName = "default_crests")] public DefaultCrests DefaultCrests { get; set; }
            [XmlElement(ElementName = "default_icons")] public DefaultIcons DefaultIcons { get; set; }
        }

        public class DefaultTexts
        {
            [XmlElement(ElementName = "description")] public string DefDescription { get; set; }
            [XmlElement(ElementName = "statute")] public string DefStatute { get; set; }
        }

        public class DefaultCrests
        {
            /// <summary>
            /// Each crest child becomes one DefCrest, in document order; unlike the member lists,
            /// this list has no initializer.
            /// </summary>
            [XmlElement(ElementName = "crest")] public List<DefCrest> DefCrests { get; set; }
        }

        /// <summary>A default crest, linked to the default icon of the same link id.</summary>
        public class DefCrest
        {
            [XmlAttribute(AttributeName = "img")] public string Crest { get; set; }
            [XmlAttribute(AttributeName = "link_id")] public int LinkId { get; set; }
        }

        public class DefaultIcons
        {
            [XmlElement(ElementName = "icon")] public List<DefIcon> DefIcons { get; set; }
        }

        public class DefIcon
        {
            [XmlAttribute(AttributeName = "img")] public string Icon { get; set; }
            [XmlAttribute(AttributeName = "link_id")] public int LinkId { get; set; }
        }

        /// <summary>The members' fees (no view of the parts reads them).</summary>
        [XmlRoot(ElementName = "root")]
        public class TownHallPayersDataRoot
        {
        }

        /// <summary>The members' debts (no view of the parts reads them).</summary>
        [XmlRoot(ElementName = "root")]
        public class TownHallDebtorsDataRoot
        {
        }
    }
}
