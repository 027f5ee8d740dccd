/*
 * A tamada element: its nick attribute and inner text, both kept as strings.
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.UserInfo
{
	[XmlRootAttribute(ElementName = "tamada")]
	public class Tamada
	{
		[XmlAttribute(AttributeName = "nick")]
		public string Nick { get; set; }

		[XmlText]
		public string Text { get; set; }
	}
}
