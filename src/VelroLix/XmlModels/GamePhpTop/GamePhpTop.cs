using System.Xml.Serialization;
using VelroLix.XmlModels.GamePhpChat;

namespace VelroLix.XmlModels.GamePhpTop
{
    /// <summary>
    /// The answer of game.php?mode=xml&amp;flName=top: the top frame's flash vars (ItemsInfoLnk, the items' info script
    /// that the chat's item links read), in the chat frames' shape.
    /// </summary>
    [XmlRoot(ElementName = "game")]
    public class Root
    {
        [XmlElement(ElementName = "top")]
        public Frame Top { get; set; }
    }
}
