/*
 * A module: the shared value attributes plus a title child element.
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	public class BaseModule : BaseCharacteristics
	{
		[XmlElement(ElementName = "title")]
		public string Title { get; set; }
	}
}
