/*
 * Gives the XML serializer the shape of the news feed: a root element, then news, channel and item
 * elements, each item carrying pubDate text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.Common.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class OtherMenusDataRoot
    {
        [XmlElement(ElementName = "news")]
        public NewDataRoot News { get; set; }
    }

    [XmlRoot(ElementName = "news")]
    public class NewDataRoot
    {
        [XmlElement(ElementName = "channel")]
        public Channel Channel { get; set; }
    }

    [XmlRoot(ElementName = "channel")]
    public class Channel
    {
        /// <summary>
        /// With no wrapper element, each item child of channel becomes one list entry, in document
        /// order.
        /// </summary>
        [XmlElement(ElementName = "item")]
        public List<News> Items { get; set; }
    }

    [XmlRoot(ElementName = "item")]
    public class News
    {
        [XmlElement(ElementName = "pubDate")]
        public string PubDate { get; set; }
    }
}
