using System.Xml.Serialization;

namespace ZenbeRix.Smithy.Exchange.Scripts
{
    /// <summary>
    /// The exchange's XML shapes that the creation's stats reply shares: a discount offered on the price (its
    /// attributes are read by no view of the parts).
    /// </summary>
    public static class ExchangeXMLStructures
    {
        [XmlRoot(ElementName = "disc")]
        public class Discount
        {
        }
    }
}
