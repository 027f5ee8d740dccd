/*
 * Describes an XML root element with a type attribute whose repeated item children are collected
 * into a list of FullItemData.
 */
using Prividex.Code.Common.Data.Item;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[XmlRoot(ElementName = "root")]
	public class ArtsRoot {
		[XmlElement(ElementName = "item")]
		public List<FullItemData> Items { get; set; }
		[XmlAttribute(AttributeName = "type")]
		public string Type { get; set; }
	}
}
