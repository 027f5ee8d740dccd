/*
 * XML shape of an effects module: its title and value attributes, with each effect child read as a
 * text item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "effects")]
	public class Effects : BaseModule
	{
		[XmlElement(ElementName = "effect")]
		public List<Effect> EffectList { get; set; }
	}

	[XmlRootAttribute(ElementName = "effect")]
	public class Effect : BaseItem
	{

	}
}
