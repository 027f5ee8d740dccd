/*
 * Holds gift details read from a gift element. The message comes from a message child element, and
 * the sender nick and both races come from attributes on gift itself.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "gift")]
    public class Gift : IGiftData
    {
        [XmlElement(ElementName = "message")]
        public string Message { get; set; }

        [XmlAttribute(AttributeName = "from_nick")]
        public string FromNick { get; set; }
        [XmlAttribute(AttributeName = "from_race")]
        public string FromRace { get; set; }
        [XmlAttribute(AttributeName = "to_race")]
        public string ToRace { get; set; }
    }
}
