/*
 * Maps a player's profile answer for XmlSerializer. The root holds one user_info element, and all
 * its scalar fields are kept as raw strings for the reader to convert. Its professions, stats and
 * personal data lines are nested lists, and the spouse is a nested object. Every list property
 * starts as an empty list, so a profile without prof, stat or line elements yields an empty list
 * rather than null. Married, Profs, Stats and Personal_data themselves stay null when their
 * element is absent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.UserInfo
{
	/// <summary>
	/// A player's profile (xml/persxml.php?mode=user_info): the player data's user_info with the profile's parts,
	/// as CharacterInfoModel reads them.
	/// </summary>
	[XmlRootAttribute(ElementName = "root")]
	public class Root
	{
		/// <summary>
		/// Null when the answer carries no user_info element.
		/// </summary>
		[XmlElement(ElementName = "user_info")]
		public User_info User_info { get; set; }

		[XmlAttribute(AttributeName = "type")]
		public string Type { get; set; }
	}

	public class User_info
	{
		/// <summary>
		/// Ids, levels, hit points and times arrive as text. A missing element gives null, so
		/// parsing and its defaults belong to whoever reads this model.
		/// </summary>
		[XmlElement(ElementName = "user_id")] public string User_id { get; set; }
		[XmlElement(ElementName = "name")] public string Name { get; set; }
		[XmlElement(ElementName = "bot")] public string Bot { get; set; }
		[XmlElement(ElementName = "region")] public string Region { get; set; }
		[XmlElement(ElementName = "position")] public string Position { get; set; }
		[XmlElement(ElementName = "profs")] public Profs Profs { get; set; }
		[XmlElement(ElementName = "stats")] public Stats Stats { get; set; }
		[XmlElement(ElementName = "personal_data")] public Personal_data Personal_data { get; set; }
		[XmlElement(ElementName = "personal_name")] public string Personal_name { get; set; }
		[XmlElement(ElementName = "personal_motto")] public string Personal_motto { get; set; }
		[XmlElement(ElementName = "personal_about")] public string Personal_about { get; set; }
		[XmlElement(ElementName = "married")] public Married Married { get; set; }
		[XmlElement(ElementName = "status")] public string Status { get; set; }
		[XmlElement(ElementName = "avatar")] public string Avatar { get; set; }
		[XmlElement(ElementName = "level")] public string Level { get; set; }
		[XmlElement(ElementName = "hp_cur")] public string Hp_cur { get; set; }
		[XmlElement(ElementName = "hp_max")] public string Hp_max { get; set; }
		[XmlElement(ElementName = "hp_time")] public string Hp_time { get; set; }
		[XmlElement(ElementName = "rank")] public string Rank { get; set; }
		[XmlElement(ElementName = "rank_icon")] public string Rank_icon { get; set; }
		[XmlElement(ElementName = "clan")] public string Clan { get; set; }
		[XmlElement(ElementName = "clanId")] public string ClanId { get; set; }
		[XmlElement(ElementName = "clan_icon_big")] public string Clan_icon_big { get; set; }
		[XmlElement(ElementName = "account")] public string Account { get; set; }
		[XmlElement(ElementName = "acc_icon")] public string Acc_icon { get; set; }
		[XmlElement(ElementName = "acc_stats")] public string Acc_stats { get; set; }
		[XmlElement(ElementName = "account_expire")] public string AccountExpire { get; set; }
		[XmlElement(ElementName = "penalty")] public string Penalty { get; set; }
		[XmlElement(ElementName = "invisibility")] public string Invisibility { get; set; }
	}

	public class Profs
	{
		/// <summary>
		/// The initializer matters because XmlSerializer appends to an existing list rather than
		/// replacing it. With no prof elements this stays empty, and each prof element adds one
		/// entry in document order.
		/// </summary>
		[XmlElement(ElementName = "prof")]
		public List<Prof> Prof { get; set; } = new List<Prof>();
	}

	public class Prof
	{
		/// <summary>
		/// The name attribute pairs with the element's text, so an element with name "x" and text
		/// "5" gives Name "x" and Value "5".
		/// </summary>
		[XmlAttribute(AttributeName = "name")] public string Name { get; set; }
		[XmlText] public string Value { get; set; }
	}

	public class Stats
	{
		/// <summary>
		/// Same pattern as Profs: empty rather than null when no stat element appears, and filled
		/// in document order.
		/// </summary>
		[XmlElement(ElementName = "stat")]
		public List<Stat> Stat { get; set; } = new List<Stat>();
	}

	public class Stat
	{
		[XmlAttribute(AttributeName = "name")] public string Name { get; set; }
		[XmlAttribute(AttributeName = "image")] public string Image { get; set; }
		/// <summary>
		/// Image is an attribute, while Value is the element's own text.
		/// </summary>
		[XmlText] public string Value { get; set; }
	}

	public class Personal_data
	{
		/// <summary>
		/// Empty rather than null when the personal_data element has no line children.
		/// </summary>
		[XmlElement(ElementName = "line")]
		public List<Line> Line { get; set; } = new List<Line>();
	}

	public class Line
	{
		[XmlAttribute(AttributeName = "name")] public string Name { get; set; }
		[XmlText] public string Value { get; set; }
	}

	/// <summary>The spouse: nick, ring image and ring's articule.</summary>
	public class Married
	{
		/// <summary>
		/// Each attribute is null when it is absent from the married element.
		/// </summary>
		[XmlAttribute(AttributeName = "nick")] public string Nick { get; set; }
		[XmlAttribute(AttributeName = "image")] public string Image { get; set; }
		[XmlAttribute(AttributeName = "art_id")] public string ArtId { get; set; }
	}
}
