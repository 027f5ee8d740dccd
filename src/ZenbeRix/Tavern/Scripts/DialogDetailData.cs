/*
 * Maps a dialog step's XML reply for XmlSerializer: scalar values come from attributes of the root
 * element, while target, npc and the answers list are child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using TMPro;

namespace ZenbeRix.Tavern.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class DialogDetailData
    {
        [XmlAttribute(AttributeName = "end")]
        public string End { get; set; }

        [XmlAttribute(AttributeName = "end_status")]
        public int EndStatus { get; set; }

        [XmlAttribute(AttributeName = "reloadFrame")]
        public int ReloadFrame { get; set; }

        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlAttribute(AttributeName = "icon")]
        public string Icon { get; set; }

        [XmlElement(ElementName = "target")]
        public string Target { get; set; }

        [XmlElement(ElementName = "npc")]
        public string Npc { get; set; }

        /// <summary>
        /// Stays null when the reply has no answers element.
        /// </summary>
        [XmlElement(ElementName = "answers")]
        public AnswersData Answers { get; set; }
    }
    
    [XmlRoot(ElementName = "answers")]
    public class AnswersData
    {
        /// <summary>
        /// XmlElement on a list means answer elements sit directly inside answers, with no further
        /// wrapper.
        /// </summary>
        [XmlElement(ElementName = "answer")]
        public List<AnswerData> AnswerCollection { get; set; }
    }
    
    [XmlRoot(ElementName = "answer")]
    public class AnswerData
    {
        [XmlAttribute(AttributeName = "order")]
        public int Order { get; set; }
        [XmlAttribute(AttributeName = "index")]
        public int Index { get; set; }
        /// <summary>
        /// XmlText binds the answer element's inner text to this property, while order and index
        /// come from its attributes.
        /// </summary>
        [XmlText]
        public string Answer { get; set; }
    }
}
