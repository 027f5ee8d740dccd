using System.Xml.Serialization;

namespace VelroLix.XmlModels.Rewards.BuyMedalWindow.PersXml
{
    /// <summary>
    /// The medals' player data (their PersDataLnk, xml/persxml.php?mode=user_info): the crystals and
    /// the medal items' coins the player has.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "user_info")]
        public User_info User_info { get; set; }
    }

    [XmlRoot(ElementName = "user_info")]
    public class User_info
    {
        [XmlElement(ElementName = "user_money_real")]
        public string User_money_real { get; set; }
        [XmlElement(ElementName = "art_coin_count")]
        public string Art_coin_count { get; set; }
    }
}
