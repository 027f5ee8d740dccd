/*
 * Users root as deserialized by the player search: each user child becomes one entry.
 */
namespace VelroLix.XmlModels.Chat
{
	using System.Collections.Generic;
	using System.Xml.Serialization;

	[XmlRootAttribute(ElementName = "users")]
	public class UsersRoot
	{
		[XmlElement(ElementName = "user")]
		public List<User> Users { get; set; }
	}
}
