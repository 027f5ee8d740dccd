/*
 * XmlSerializer mapping for a shop document: a root element with a type attribute, any number of
 * item elements, and one sales element whose disc children describe discounts. Attribute values
 * are kept raw here, and ShopDiscountModel.Populate converts them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Modules.UI.Shop.Instance {
	[XmlRoot("root")]
	public class ShopData {
		[XmlElement("item")] public List<FullItemData> Items { get; set; }
		[XmlElement("sales")] public Discounts Discounts { get; set; }
		[XmlAttribute("type")] public string Type { get; set; }
	}

	[XmlRoot("sales")]
	public class Discounts {
		[XmlElement("disc")] public List<DiscountData> List { get; set; }
	}
	
	[XmlRoot("disc")]
	public class DiscountData {
		/// <summary>
		/// Raw integer, which ShopDiscountModel.Populate divides by 100, so val="1500" becomes a
		/// Value of 15.
		/// </summary>
		[XmlAttribute("val")] public int Value { get; set; }
		[XmlAttribute("item")] public string Id { get; set; }
		[XmlAttribute("type")] public int Type { get; set; }
		[XmlAttribute("title")] public string Title { get; set; }
		[XmlAttribute("disc_group")] public string DiscountGroup { get; set; }
		[XmlAttribute("img")] public string ImageName { get; set; }
		/// <summary>
		/// A comma-separated list of badge articule ids, kept as one string until Populate splits
		/// it.
		/// </summary>
		[XmlAttribute("badge_ids")] public string ApplicableBadgesArticuleIds { get; set; }
	}
}
