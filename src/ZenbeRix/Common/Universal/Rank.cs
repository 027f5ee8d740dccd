/*
 * Maps a rank element whose icon is an attribute and whose name is the element's text.
 */
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[XmlRoot(ElementName = "rank")]
	public class Rank {
		[XmlAttribute(AttributeName = "icon")]
		public string Icon { get; set; }
		/// <summary>
		/// Takes the element's inner text instead of a child element.
		/// </summary>
		[XmlText]
		public string Text { get; set; }
	}
}
