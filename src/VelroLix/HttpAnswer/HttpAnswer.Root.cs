/*
 * XML model of a root element whose error attribute becomes Error.
 */
using System.Xml.Serialization;

namespace VelroLix.HttpAnswer
{
	[XmlRoot( ElementName = "root" )]
	public class Root
	{
		[XmlAttribute( AttributeName = "error" )]
		public string Error { get; set; }
	}
}
