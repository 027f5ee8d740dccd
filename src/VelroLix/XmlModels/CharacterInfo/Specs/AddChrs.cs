/*
 * XML shape of an addchrs module: its title and shared value attributes, plus each addchr child
 * read as an item with text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "addchrs")]
	public class AddChrs : BaseModule
	{
		[XmlElement(ElementName = "addchr")]
		public List<AddChr> AwardList { get; set; }
	}

	[XmlRootAttribute(ElementName = "addchr")]
	public class AddChr : BaseItem
	{

	}
}
