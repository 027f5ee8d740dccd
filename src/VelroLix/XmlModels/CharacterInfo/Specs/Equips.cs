/*
 * XML shape of an equips module: its title and value attributes, with each equip child read as a
 * text item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "equips")]
	public class Equips : BaseModule
	{
		[XmlElement(ElementName = "equip")]
		public List<Equip> EquipList { get; set; }
	}

	[XmlRootAttribute(ElementName = "equip ")]
	public class Equip : BaseItem
	{

	}
}
