/*
 * Root of a reputation specs document: column definitions, a type attribute, and the items element
 * exposed as Characteristics.
 */
using System;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "root")]
	public class ReputationSpecsRoot
	{
		[XmlElement(ElementName = "cols")]
		public Columns Columns { get; set; }

		[XmlElement(ElementName = "items")]
		public Items Characteristics { get; set; }

		[XmlAttribute(AttributeName = "type")]
		public string Type { get; set; }
	}
}
