/*
 * Holds a user's XML data: clan, nick and rank come from child elements, and the remaining fields
 * come from attributes on the same element. Rank nests its own icon attribute and text.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[Serializable]
	public class UserAttributes {
		[XmlElement(ElementName = "clan")]
		public string Clan { get; set; }
		[XmlElement(ElementName = "nick")]
		public string Nick { get; set; }
		[XmlElement(ElementName = "rank")]
		public Rank Rank { get; set; }
		/// <summary>
		/// Id is parsed as a long; text that does not parse makes deserialization fail, and a
		/// missing attribute gives 0.
		/// </summary>
		[XmlAttribute(AttributeName = "id")]
		public long Id { get; set; }
		[XmlAttribute(AttributeName = "race")]
		public string Race { get; set; }
		[XmlAttribute(AttributeName = "level")]
		public string Level { get; set; }
		[XmlAttribute(AttributeName = "combat")]
		public string Combat { get; set; }
		/// <summary>
		/// The gag flag, time and reason are kept as raw strings and are not checked against each
		/// other.
		/// </summary>
		[XmlAttribute(AttributeName = "gag")]
		public string Gag { get; set; }
		[XmlAttribute(AttributeName = "gag_time")]
		public string GagTime { get; set; }
		[XmlAttribute(AttributeName = "gag_reason")]
		public string GagReason { get; set; }
		[XmlAttribute(AttributeName = "clan_lnk")]
		public string ClanLnk { get; set; }
		[XmlAttribute(AttributeName = "clan_ico")]
		public string ClanIco { get; set; }
		[XmlAttribute(AttributeName = "online")]
		public string Online { get; set; }
		[XmlAttribute(AttributeName = "neig")]
		public string Neig { get; set; }
	}
}
