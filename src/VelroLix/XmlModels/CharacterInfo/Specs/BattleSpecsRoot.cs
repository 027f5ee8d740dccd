/*
 * Root of a battle specs document: column definitions, the characteristics list and a type
 * attribute kept as a string.
 */
using System;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "root")]
	public class BattleSpecsRoot
	{
		[XmlElement(ElementName = "cols")]
		public Columns Columns { get; set; }

		[XmlElement(ElementName = "chrs")]
		public Characteristics Characteristics { get; set; }

		[XmlAttribute(AttributeName = "type")]
		public string Type { get; set; }
	}
}
