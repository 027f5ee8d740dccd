using System.Xml.Serialization;

namespace VelroLix.XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer
{
    /// <summary>
    /// A purchase's answer (a medal's BuyLnk, the account's accxml.php): its error ("0" or none on
    /// success) and the crystals the player had.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }
        [XmlAttribute(AttributeName = "money_real")]
        public string Money_real { get; set; }
    }
}
