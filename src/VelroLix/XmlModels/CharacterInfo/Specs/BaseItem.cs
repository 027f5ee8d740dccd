/*
 * An item: the shared value attributes plus the element's inner text.
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	public class BaseItem : BaseCharacteristics
	{
		[XmlText]
		public string Text { get; set; }
	}
}
