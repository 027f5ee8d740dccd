using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.GamePhpChat
{
    [XmlRoot(ElementName = "param")]
    public class Param
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "value")]
        public string Value { get; set; }
    }

    [XmlRoot(ElementName = "fv")]
    public class Fv
    {
        [XmlElement(ElementName = "param")]
        public List<Param> Param { get; set; }
    }

    /// <summary>
    /// One of the chat's frames (chat, chatline, chatlist) with its flash vars.
    /// </summary>
    public class Frame
    {
        [XmlElement(ElementName = "fv")]
        public Fv Fv { get; set; }
    }

    /// <summary>
    /// The answer of game.php?mode=xml&amp;flName=chat: the chat's settings (RaceChat, InClan, ChatInfoUrl), the
    /// input line's (ChatProcUrl) and the players list's (curLocUsersListXmlUrl, actionListXmlUrl).
    /// </summary>
    [XmlRoot(ElementName = "game")]
    public class Root
    {
        [XmlElement(ElementName = "chat")]
        public Frame Chat { get; set; }

        [XmlElement(ElementName = "chatline")]
        public Frame Chatline { get; set; }

        [XmlElement(ElementName = "chatlist")]
        public Frame Chatlist { get; set; }
    }
}
