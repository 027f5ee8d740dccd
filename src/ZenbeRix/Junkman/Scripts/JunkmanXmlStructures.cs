/*
 * XML shapes of the two junkman server replies, both rooted at "root" with ErrorRoot's error
 * fields. The price reply carries "value"; the sell reply carries "summ" and "items".
 */
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;


namespace ZenbeRix.Junkman.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class JunkmanUpdatePriceRoot : ErrorRoot
    {
        [XmlAttribute(AttributeName = "value")]
        public long Value { get; set; }
    }
    
    
    [XmlRoot(ElementName = "root")]
    public class JunkmanSellRoot : ErrorRoot
    {
        [XmlAttribute(AttributeName = "summ")]
        public string Summ { get; set; }
        
        [XmlAttribute(AttributeName = "items")]
        public string Items { get; set; }
    }
}
