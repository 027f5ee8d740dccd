/*
 * XML model for a "chrs" element whose repeated "text" children become a list of strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.ChatMessages
{
    [XmlRoot(ElementName = "chrs")]
    public class Characteristics
    {
        [XmlElement(ElementName = "text")]
        public List<string> List { get; set; }
    }
}
