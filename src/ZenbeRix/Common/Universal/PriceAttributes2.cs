/*
 * Holds money and art-coin attributes for an XML element, all as unparsed strings. Because it
 * extends ErrorRoot, the same element's error attribute is read too, so HasError can be checked
 * before using the values.
 */
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	public class PriceAttributes2 : ErrorRoot {
		[XmlAttribute(AttributeName = "money")]
		public string Money { get; set; }
		[XmlAttribute(AttributeName = "money_real")]
		public string MoneyReal { get; set; }
		[XmlAttribute(AttributeName = "money_teeth")]
		public string MoneyTeeth { get; set; }
		[XmlAttribute(AttributeName = "art_coin_id")]
		public string ArtCoinId { get; set; }
		[XmlAttribute(AttributeName = "art_coin_art_id")]
		public string ArtCoinArtId { get; set; }
		[XmlAttribute(AttributeName = "art_coin_pic")]
		public string ArtCoinPic { get; set; }
		[XmlAttribute(AttributeName = "art_coin_count")]
		public string ArtCoinCount { get; set; }
		[XmlAttribute(AttributeName = "art_coin_title")]
		public string ArtCoinTitle { get; set; }
	}
}
