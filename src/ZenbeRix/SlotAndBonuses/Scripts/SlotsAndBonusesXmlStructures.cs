/*
 * These are the shapes XmlSerializer reads the slot replies into. There are four root types, each
 * bound to an element named root, and every other class is nested under one of them. Attributes
 * map to scalar properties, and repeated child elements map to lists that keep the reply's order.
 * An absent attribute leaves its type's default, 0 for numbers and null for strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
    /// <summary>
    /// The slots' replies (xml/slotsxml.php): the machine, a spin's result, the winning combinations and the daily
    /// bonus. Money counts are in the smallest units (coins in copper, real gold in hundredths).
    /// </summary>
    public static class SlotsAndBonusesXmlStructures
    {
        /// <summary>
        /// All four roots share the element name root, so the root does not tell replies apart. The
        /// caller picks the type through the query it sends.
        /// </summary>
        [XmlRoot(ElementName = "root")]
        public class SlotData
        {
            [XmlAttribute(AttributeName = "jackpot")] public long Jackpot { get; set; }
            [XmlAttribute(AttributeName = "old_jackpot")] public long OldJackpot { get; set; }
            [XmlAttribute(AttributeName = "old_date")] public long OldDate { get; set; }
            [XmlAttribute(AttributeName = "old_nick")] public string OldJackpotNick { get; set; }
            [XmlAttribute(AttributeName = "old_uid")] public long OldJackpotUid { get; set; }
            [XmlAttribute(AttributeName = "free_count")] public int FreeCount { get; set; }
            [XmlAttribute(AttributeName = "time_to_free")] public long TimeToFree { get; set; }
            [XmlElement(ElementName = "buttons")] public Buttons Buttons { get; set; }
            [XmlElement(ElementName = "chips")] public Chips Chips { get; set; }
        }

        public class Buttons
        {
            /// <summary>
            /// The element name, not the property name, drives the binding. The list and its item
            /// type are both called Button.
            /// </summary>
            [XmlElement(ElementName = "button")] public List<Button> Button { get; set; }
        }

        /// <summary>A spin's button: a price of 0 spins free.</summary>
        public class Button
        {
            [XmlAttribute(AttributeName = "text")] public string Text { get; set; }
            [XmlAttribute(AttributeName = "price")] public int Price { get; set; }
            /// <summary>
            /// The multiplier that RollSpin's summary says a spin at this button uses.
            /// </summary>
            [XmlAttribute(AttributeName = "mult")] public int Mult { get; set; }
        }

        public class Chips
        {
            [XmlElement(ElementName = "chip")] public List<Chip> Chip { get; set; }
        }

        public class Chip
        {
            /// <summary>
            /// Id and Pic match LoadTextureData's id and pic: the picture loads from files/ plus
            /// Pic on the statics host, and the sprite is stored under Id.
            /// </summary>
            [XmlAttribute(AttributeName = "id")] public int Id { get; set; }
            [XmlAttribute(AttributeName = "pic")] public string Pic { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class SpinResultData
        {
            /// <summary>
            /// The error is kept as the string the server sent; nothing here decides which value
            /// means success.
            /// </summary>
            [XmlAttribute(AttributeName = "error")] public string Error { get; set; }
            [XmlAttribute(AttributeName = "jackpot")] public long Jackpot { get; set; }
            [XmlElement(ElementName = "result")] public Result Result { get; set; }
        }

        public class Result
        {
            [XmlElement(ElementName = "combo")] public Combo Combo { get; set; }
            [XmlElement(ElementName = "prize")] public Prize Prize { get; set; }
        }

        /// <summary>Three chips (a spin's reels, or a winning combination's) and what they win.</summary>
        public class Combo
        {
            /// <summary>
            /// The chips keep document order, so the first chip element is the first item.
            /// </summary>
            [XmlElement(ElementName = "chip")] public List<Chip> Chip { get; set; }
            [XmlElement(ElementName = "prize")] public Prize Prize { get; set; }
        }

        /// <summary>The jackpot, items or money; an absent element is null.</summary>
        public class Prize
        {
            [XmlElement(ElementName = "jackpot")] public Amount Jackpot { get; set; }
            [XmlElement(ElementName = "art")] public Art Art { get; set; }
            [XmlElement(ElementName = "money")] public PrizeMoney Money { get; set; }
        }

        public class Amount
        {
            /// <summary>
            /// A long, so counts in smallest units can go past the int range. Count reads 0 when
            /// the attribute is absent.
            /// </summary>
            [XmlAttribute(AttributeName = "count")] public long Count { get; set; }
        }

        public class Art
        {
            /// <summary>
            /// Each item element is read by the shared FullItemData type's own mapping.
            /// </summary>
            [XmlElement(ElementName = "item")] public List<FullItemData> Item { get; set; }
        }

        public class PrizeMoney
        {
            [XmlElement(ElementName = "money")] public Amount Money { get; set; }
            /// <summary>
            /// Coins and real gold arrive as separate money and money_real elements inside the
            /// outer money element, each with its own count.
            /// </summary>
            [XmlElement(ElementName = "money_real")] public Amount MoneyReal { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class CombinationsData
        {
            [XmlElement(ElementName = "description")] public string Description { get; set; }
            /// <summary>
            /// The description is element text, not an attribute, so it can hold longer content.
            /// </summary>
            [XmlElement(ElementName = "combos")] public Combos Combos { get; set; }
        }

        public class Combos
        {
            [XmlElement(ElementName = "combo")] public List<Combo> Combo { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class DailyBonusData
        {
            [XmlElement(ElementName = "title")] public string Title { get; set; }
            [XmlElement(ElementName = "text")] public string Text { get; set; }
            [XmlElement(ElementName = "bottom")] public string Bottom { get; set; }
            [XmlElement(ElementName = "days")] public Days Days { get; set; }
        }

        public class Days
        {
            /// <summary>
            /// CurrentDay sits on the days element, apart from each day's own Num.
            /// </summary>
            [XmlAttribute(AttributeName = "current")] public int CurrentDay { get; set; }
            [XmlElement(ElementName = "day")] public List<Day> Day { get; set; }
        }

        /// <summary>A day's prize: money of a type (1-5), or, with no type, its item.</summary>
        public class Day
        {
            [XmlAttribute(AttributeName = "num")] public int Num { get; set; }
            /// <summary>
            /// MoneyType and Amount are strings, so a missing attribute reads as null rather than
            /// 0. The Day summary's no-type case can therefore be told apart from a type of 0.
            /// </summary>
            [XmlAttribute(AttributeName = "money_type")] public string MoneyType { get; set; }
            [XmlAttribute(AttributeName = "amount")] public string Amount { get; set; }
            /// <summary>
            /// A single element, not a list: a day carries at most one item.
            /// </summary>
            [XmlElement(ElementName = "item")] public FullItemData Item { get; set; }
        }
    }
}
