/*
 * Root model with a text child element and an error attribute, both read as strings.
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Text
{
	[XmlRoot( ElementName = "root" )]
	public class Root
	{
		[XmlElement( ElementName = "text" )]
		public string Text { get; set; }

		[XmlAttribute( AttributeName = "error" )]
		public string Error { get; set; }
	}
}
