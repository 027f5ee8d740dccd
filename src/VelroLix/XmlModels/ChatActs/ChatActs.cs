/*
 * Maps a root element whose action children, in document order and with no wrapper, each carry id,
 * code, title, chat, obj_type and obj_id child elements read as strings; the root's error
 * attribute lands in Error and stays null when absent.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.ChatActs
{
    [XmlRoot(ElementName = "action")]
    public class Action
    {
        [XmlElement(ElementName = "id")]
        public string Id { get; set; }
        [XmlElement(ElementName = "code")]
        public string Code { get; set; }
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        [XmlElement(ElementName = "chat")]
        public string Chat { get; set; }
        [XmlElement(ElementName = "obj_type")]
        public string ObjType { get; set; }
        [XmlElement(ElementName = "obj_id")]
        public string ObjId { get; set; }
    }

    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "action")]
        public List<Action> Action { get; set; }

        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }
    }
}
