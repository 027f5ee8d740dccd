/*
 * XML shape of an awards module: its title and shared value attributes, with each award child read
 * as a text item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "awards")]
	public class Awards : BaseModule
	{
		[XmlElement(ElementName = "award")]
		public List<Award> AwardList { get; set; }
	}

	[XmlRootAttribute(ElementName = "award")]
	public class Award : BaseItem
	{

	}
}
