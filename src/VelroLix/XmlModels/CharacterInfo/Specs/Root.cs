using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	/// <summary>
	/// A specs table as SpecsModel reads it (xml/persxml.php?mode=chrs, the battle characteristics, and mode=rep, the
	/// reputations): its columns and its rows.
	/// </summary>
	[XmlRootAttribute(ElementName = "root")]
	public class Root
	{
		[XmlElement(ElementName = "cols")] public Cols Cols { get; set; }
		[XmlElement(ElementName = "items")] public Items Items { get; set; }
		[XmlAttribute(AttributeName = "type")] public string Type { get; set; }
	}

	public class Cols
	{
		[XmlElement(ElementName = "col")]
		public List<Col> Col { get; set; }
	}

	public class Col
	{
		[XmlAttribute(AttributeName = "id")] public string Id { get; set; }
		[XmlAttribute(AttributeName = "width")] public string Width { get; set; }
		[XmlAttribute(AttributeName = "display")] public string Display { get; set; }
		[XmlText] public string Text { get; set; }
	}

	[XmlRootAttribute(ElementName = "items")]
	public class Items
	{
		[XmlElement(ElementName = "item")]
		public List<Item> Item { get; set; }
	}

	/// <summary>A row: the characteristic's own, equipment, bonus and enhancement parts, or a reputation's value.</summary>
	public class Item
	{
		[XmlAttribute(AttributeName = "chrs_id")] public string Chrs_id { get; set; }
		[XmlAttribute(AttributeName = "pers")] public string Pers { get; set; }
		[XmlAttribute(AttributeName = "equip")] public string Equip { get; set; }
		[XmlAttribute(AttributeName = "bonus")] public string Bonus { get; set; }
		[XmlAttribute(AttributeName = "power")] public string Power { get; set; }
		[XmlAttribute(AttributeName = "value")] public string Value { get; set; }
		[XmlAttribute(AttributeName = "display")] public string Display { get; set; }
		[XmlText] public string Text { get; set; }
	}
}
