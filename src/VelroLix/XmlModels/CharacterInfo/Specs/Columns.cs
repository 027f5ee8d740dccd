/*
 * Column definitions of a specs table: each col has an id, a width, a display value and caption
 * text, all kept as strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "cols")]
	public class Columns
	{
		/// <summary>
		/// Each col child becomes one Column, in document order.
		/// </summary>
		[XmlElement(ElementName = "col")]
		public List<Column> List { get; set; }
	}


	[XmlRootAttribute(ElementName = "col")]
	public class Column
	{
		[XmlAttribute(AttributeName = "id")]
		public string Id { get; set; }

		[XmlAttribute(AttributeName = "width")]
		public string Width { get; set; }

		[XmlAttribute(AttributeName = "display")]
		public string Display { get; set; }

		[XmlText]
		public string Text { get; set; }
	}
}
