/*
 * Holds price attributes for an XML element: money and teeth amounts, a real-money price, and an
 * art reference with value and count.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[Serializable]
	public class PriceAttributes {
		/// <summary>
		/// The long and decimal attributes are parsed during deserialization; text that does not
		/// parse makes XmlSerializer fail, and a missing attribute leaves the value at 0.
		/// </summary>
		[XmlAttribute(AttributeName = "price_money")]
		public long PriceMoney { get; set; }
		[XmlAttribute(AttributeName = "price_teeth")]
		public long PriceTeeth { get; set; }
		[XmlAttribute(AttributeName = "price_real")]
		public decimal PriceReal { get; set; }
		[XmlAttribute(AttributeName = "price_art_id")]
		public string PriceArtId { get; set; }
		[XmlAttribute(AttributeName = "price_value")]
		public string PriceValue { get; set; }
		[XmlAttribute(AttributeName = "usr_art_count")]
		public string PriceArtUserCount { get; set; }
	}
}
