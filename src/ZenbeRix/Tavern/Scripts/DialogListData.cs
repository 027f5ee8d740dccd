/*
 * Describes a dialog list reply for XmlSerializer: an optional error attribute on root and a
 * repeated dialog element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.Tavern.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class DialogListDataRoot
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        /// <summary>
        /// Each dialog element directly under root adds one entry; id, title and icon are read from
        /// its attributes.
        /// </summary>
        [XmlElement(ElementName = "dialog")]
        public List<DialogData> DialogCollection { get; set; }
    }

    [XmlRoot(ElementName = "dialog")]
    public class DialogData
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }

        [XmlAttribute(AttributeName = "icon")]
        public string Icon { get; set; }
    }
}
