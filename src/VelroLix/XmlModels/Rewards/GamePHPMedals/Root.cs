using System.Xml.Serialization;

namespace VelroLix.XmlModels.Rewards.GamePHPMedals
{
    /// <summary>
    /// game.php?mode=xml&amp;flName=medals: the medals frame's params (IconsPath, BuyLnk, PersDataLnk,
    /// SelfAwardsLnk), in the same frame shape as the chat's.
    /// </summary>
    [XmlRoot(ElementName = "game")]
    public class Root
    {
        [XmlElement(ElementName = "medals")]
        public GamePhpChat.Frame Medals { get; set; }
    }
}
