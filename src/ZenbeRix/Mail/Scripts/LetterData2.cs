/*
 * Wraps one LetterData so that XML with a falseroot element around a root element can be
 * deserialized.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
    [XmlRoot(ElementName = "falseroot")]
    public class LetterData2
    {
        [XmlElement(ElementName = "root")]
        public LetterData Data { get; set; }
    }
}
