using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.UserInfo.AccountBuy
{
	/// <summary>
	/// The paid accounts (xml/persxml.php?mode=acc): the player's current account id and its expiry, and each
	/// account on offer with its description and prices.
	/// </summary>
	[XmlRootAttribute(ElementName = "root")]
	public class Root
	{
		[XmlAttribute(AttributeName = "type")] public string Type { get; set; }
		[XmlAttribute(AttributeName = "current")] public string Current { get; set; }
		[XmlAttribute(AttributeName = "expiration")] public string Expiration { get; set; }

		[XmlElement(ElementName = "acc")]
		public List<Acc> Acc { get; set; }
	}

	public class Acc
	{
		[XmlAttribute(AttributeName = "id")] public string Id { get; set; }
		[XmlAttribute(AttributeName = "title")] public string Title { get; set; }
		[XmlAttribute(AttributeName = "icon")] public string Icon { get; set; }
		[XmlElement(ElementName = "description")] public string Description { get; set; }
		[XmlElement(ElementName = "cost")] public List<Cost> Cost { get; set; }
	}

	/// <summary>A price: crystals (val) or the articule that pays instead; the text is its term.</summary>
	public class Cost
	{
		[XmlAttribute(AttributeName = "id")] public string Id { get; set; }
		[XmlAttribute(AttributeName = "val")] public string Val { get; set; }
		[XmlAttribute(AttributeName = "art_id")] public string Art_id { get; set; }
		[XmlAttribute(AttributeName = "art_price")] public string Art_price { get; set; }
		[XmlAttribute(AttributeName = "art_pic")] public string Art_pic { get; set; }
		[XmlAttribute(AttributeName = "art_name")] public string Art_name { get; set; }
		[XmlText] public string Text { get; set; }
	}
}
