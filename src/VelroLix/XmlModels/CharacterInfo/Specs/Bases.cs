/*
 * XML shape of a bases module: its title and value attributes, with each base child read as a text
 * item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "bases")]
	public class Bases : BaseModule
	{
		[XmlElement(ElementName = "base")]
		public List<Base> BaseList { get; set; }
	}

	[XmlRootAttribute(ElementName = "base")]
	public class Base : BaseItem
	{

	}
}
