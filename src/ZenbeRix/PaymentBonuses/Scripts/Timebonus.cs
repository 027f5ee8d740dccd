/*
 * Describes, through XmlSerializer attributes, the shapes of payment-bonus XML: a timebonus
 * record, a payments document and a lastpayments history. Deserializing PaymentsRoot or
 * HistoryRoot walks down into nested element classes such as bonus lists, art lists and offer
 * items, while attributes fill scalar properties. No type holds logic. Numeric properties make
 * deserialization fail on non-numeric text, while string properties accept any text unchanged.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    [XmlRoot(ElementName = "timebonus")]
    public class Timebonus
    {
        /// <summary>
        /// The art elements sit directly under arts because the list uses XmlElement, not XmlArray;
        /// Bonus reuses the same Arts type.
        /// </summary>
        [XmlElement(ElementName = "arts")]
        public Arts Arts { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// pay_start, pay_end and everypay stay raw strings; nothing here parses them, so callers
        /// must convert them.
        /// </summary>
        [XmlAttribute(AttributeName = "pay_start")]
        public string PayStart { get; set; }

        [XmlAttribute(AttributeName = "pay_end")]
        public string PayEnd { get; set; }

        [XmlAttribute(AttributeName = "everypay")]
        public string EveryPay { get; set; }

        /// <summary>
        /// expire is an int, so text like "abc" or a value outside the int range makes
        /// XmlSerializer throw during deserialization.
        /// </summary>
        [XmlAttribute(AttributeName = "expire")]
        public int Expire { get; set; }
        
        /// <summary>
        /// Here money_real is an element whose text is an int, whereas PaymentsRoot maps the same
        /// element name to MoneyReal, which reads a count attribute instead.
        /// </summary>
        [XmlElement(ElementName = "money_real")]
        public int MoneyReal { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }

        [XmlAttribute(AttributeName = "text")]
        public string Text { get; set; }

        [XmlAttribute(AttributeName = "paysystem")]
        public string PaySystem { get; set; }
    }
    
    [XmlRoot(ElementName = "payments")]
    public class PaymentsRoot
    {
        /// <summary>
        /// XmlRoot on the nested classes only matters when that class is deserialized on its own;
        /// inside PaymentsRoot the XmlElement names decide the tags.
        /// </summary>
        [XmlElement(ElementName = "bonuses")]
        public Bonuses Bonuses { get; set; }

        /// <summary>
        /// bonusesone maps to BonusesOffers, whose item children carry from, to and value as
        /// unparsed strings.
        /// </summary>
        [XmlElement(ElementName = "bonusesone")]
        public BonusesOffers BonusesOffers { get; set; }

        [XmlElement(ElementName = "timeout")]
        public Timeout Timeout { get; set; }

        [XmlElement(ElementName = "money_real")]
        public MoneyReal MoneyReal { get; set; }

        [XmlElement(ElementName = "last_payment")]
        public LastPayment LastPayment { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }

        [XmlAttribute(AttributeName = "type_window")]
        public string TypeWindow { get; set; }
    }

    [XmlRoot(ElementName = "bonuses")]
    public class Bonuses
    {
        /// <summary>
        /// Each bonus is a repeated bonus element placed directly inside bonuses, with no extra
        /// wrapper.
        /// </summary>
        [XmlElement(ElementName = "bonus")]
        public List<Bonus> List { get; set; }
    }

    [XmlRoot(ElementName = "bonus")]
    public class Bonus
    {
        [XmlElement(ElementName = "text")]
        public string Text { get; set; }

        [XmlAttribute(AttributeName = "value")]
        public int Value { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "arts")]
        public Arts Arts { get; set; }
    }

    [XmlRoot(ElementName = "arts")]
    public class Arts
    {
        [XmlElement(ElementName = "art")]
        public List<Art> List { get; set; }
    }

    [XmlRoot(ElementName = "art")]
    public class Art
    {
        [XmlAttribute(AttributeName = "id")]
        public long Id { get; set; }

        [XmlAttribute(AttributeName = "type")]
        public int Type { get; set; }

        /// <summary>
        /// The markup attribute is count but the property is Amount, so the code and the XML use
        /// different names for the same value.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public int Amount { get; set; }
    }

    [XmlRoot(ElementName = "one_of_arts")]
    public class OneOfArts
    {
        [XmlElement(ElementName = "one_of_art")]
        public List<OneOfArt> List { get; set; }
    }

    [XmlRoot(ElementName = "one_of_art")]
    public class OneOfArt
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName = "bonusesone")]
    public class BonusesOffers
    {
        [XmlElement(ElementName = "item")]
        public List<BonusOffer> List { get; set; }
    }

    [XmlRoot(ElementName = "item")]
    public class BonusOffer
    {
        [XmlAttribute(AttributeName = "from")]
        public string From { get; set; }

        [XmlAttribute(AttributeName = "to")]
        public string To { get; set; }

        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }

    [XmlRoot(ElementName = "timeout")]
    public class Timeout
    {
        /// <summary>
        /// Timeout.Count is a long, MoneyReal.Count is an int and LastPayment.Count is a string, so
        /// each count attribute accepts a different range.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public long Count { get; set; }
    }

    [XmlRoot(ElementName = "money_real")]
    public class MoneyReal
    {
        [XmlAttribute(AttributeName = "count")]
        public int Count { get; set; }
    }

    [XmlRoot(ElementName = "last_payment")]
    public class LastPayment
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "lastpayments")]
    public class HistoryRoot
    {
        /// <summary>
        /// Each pay child of lastpayments becomes one Pay, whose date, name and sum stay strings.
        /// </summary>
        [XmlElement(ElementName = "pay")]
        public List<Pay> Pays { get; set; }
    }

    [XmlRoot(ElementName = "pay")]
    public class Pay
    {
        [XmlAttribute(AttributeName = "date")]
        public string Date { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "sum")]
        public string Sum { get; set; }
    }
}
