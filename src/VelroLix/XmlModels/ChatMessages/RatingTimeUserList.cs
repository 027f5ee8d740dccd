/*
 * A users document whose user children each carry a place, nick and value attribute, all read as
 * strings, so sorting or arithmetic needs parsing first.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.ChatMessages
{
	[XmlRootAttribute(ElementName = "users")]
	public class RatingTimeUserList
	{
		[XmlElement(ElementName = "user")]
		public List<RatingTimeUser> Users { get; set; }
	}

	[XmlRootAttribute(ElementName = "user")]
	public class RatingTimeUser
	{
		[XmlAttribute(AttributeName = "place")]
		public string Place { get; set; }

		[XmlAttribute(AttributeName = "nick")]
		public string Nick { get; set; }

		[XmlAttribute(AttributeName = "value")]
		public string Value { get; set; }
	}
}
