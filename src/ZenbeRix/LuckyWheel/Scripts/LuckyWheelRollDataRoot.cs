/*
 * XmlSerializer models for the roll response. The root error attribute marks success or failure,
 * and the result holds the winning sector id and a prize made of money counts and art items. Art
 * is the same class used by the wheel data.
 */
using System.Xml.Serialization;

using Item = Prividex.Code.Common.Data.Item;

namespace ZenbeRix.LuckyWheel.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class LuckyWheelRollDataRoot
    {
        [XmlElement(ElementName = "result")]
        public Result Result { get; set; }
        /// <summary>
        /// "0" means success; any other value is shown to the player as a message.
        /// </summary>
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }
    }

    [XmlRoot(ElementName = "result")]
    public class Result
    {
        [XmlElement(ElementName = "sector")]
        public Sector Sector { get; set; }
        [XmlElement(ElementName = "prize")]
        public Prize Prize { get; set; }
        [XmlAttribute(AttributeName = "mult")]
        public int Mult { get; set; }
    }

    [XmlRoot(ElementName = "sector")]
    public class Sector
    {
        /// <summary>
        /// Compared with LuckyWheelSector.Id to find the sector the wheel must stop on.
        /// </summary>
        [XmlAttribute(AttributeName = "res")]
        public int Res { get; set; }
    }

    [XmlRoot(ElementName = "prize")]
    public class Prize
    {
        [XmlElement(ElementName = "money")]
        public Money Money { get; set; }
        [XmlElement(ElementName = "art")]
        public Art Art { get; set; }
    }

    [XmlRoot(ElementName = "money")]
    public class Money
    {
        /// <summary>
        /// The coin element is also named money and nests inside the outer money element.
        /// </summary>
        [XmlElement(ElementName = "money")]
        public Coins Coins { get; set; }
        [XmlElement(ElementName = "money_real")]
        public Real Real { get; set; }
        [XmlElement(ElementName = "money_teeth")]
        public Teeth Teeth { get; set; }
    }

    [XmlRoot(ElementName = "money")]
    public class Coins
    {
        /// <summary>
        /// Split into three base-100 parts for the drop alert.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public int Count { get; set; }
    }

    [XmlRoot(ElementName = "money_real")]
    public class Real
    {
        /// <summary>
        /// A decimal, shown as one premium entry instead of being split.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public decimal Count { get; set; }
    }

    [XmlRoot(ElementName = "money_teeth")]
    public class Teeth
    {
        /// <summary>
        /// Split the same way as coins.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public int Count { get; set; }
    }
}
