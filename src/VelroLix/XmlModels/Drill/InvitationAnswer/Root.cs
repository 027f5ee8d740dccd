/*
 * Maps a reply root that holds an error attribute and a text element, both kept as strings.
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Drill.InvitationAnswer
{
    [XmlRootAttribute(ElementName = "root")]
    public class Root
    {
        [XmlElementAttribute(ElementName = "text")]
        public string Text { get; set; }

        [XmlAttributeAttribute(AttributeName = "error")]
        public string Error { get; set; }
    }
}
