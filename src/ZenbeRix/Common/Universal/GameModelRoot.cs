/*
 * Maps an XML root element with a state attribute and two frame children. Each frame holds width
 * and height elements and an fv element whose param children are name/value pairs. XmlSerializer
 * fills the whole tree from one document.
 */
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[XmlRoot(ElementName = "root")]
	public class GameModelRoot {
		[XmlElement(ElementName = "left_frame")]
		public Frame LeftFrame { get; set; }
		[XmlElement(ElementName = "right_frame")]
		public Frame RightFrame { get; set; }
		[XmlAttribute(AttributeName = "state")]
		public string State { get; set; }
	}

	/// <summary>
	/// The element name on each property that uses Frame overrides this root name, so left_frame
	/// and right_frame both deserialize into Frame.
	/// </summary>
	[XmlRoot(ElementName = "right_frame")]
	public class Frame {
		[XmlElement(ElementName = "fv")]
		public Fv Fv { get; set; }
		/// <summary>
		/// Width and height are kept as strings; callers must parse them.
		/// </summary>
		[XmlElement(ElementName = "width")]
		public string Width { get; set; }
		[XmlElement(ElementName = "height")]
		public string Height { get; set; }
	}

	[XmlRoot(ElementName = "fv")]
	public class Fv {
		[XmlElement(ElementName = "param")]
		public System.Collections.Generic.List<Param> Params { get; set; }
	}

	[XmlRoot(ElementName = "param")]
	public class Param {
		[XmlElement(ElementName = "name")]
		public string Name { get; set; }
		[XmlElement(ElementName = "value")]
		public string Value { get; set; }
	}
}
