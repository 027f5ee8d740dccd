/*
 * Reads the error attribute from an XML root element.
 */
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[XmlRoot(ElementName = "root")]
	public class ErrorRoot {
		/// <summary>
		/// An absent, empty or "0" error attribute means no error; any other text counts as an
		/// error.
		/// </summary>
		public bool HasError => !string.IsNullOrEmpty(Error) && Error != "0";
		[XmlAttribute(AttributeName = "error")]
		public string Error { get; set; }
	}
}
