using System.Collections.Generic;
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;

namespace ZenbeRix.Scripts.BonusSets
{
	/// <summary>
	/// XmlSerializer models for the server's bonus-set replies; element and attribute names must
	/// match the server XML exactly.
	/// </summary>
	public class BonusSetsXmlStructures
	{
		/// <summary>
		/// Short list reply: one bns_set element per set.
		/// </summary>
		[XmlRoot(ElementName = "root")]
		public class BonusSetsRoot
		{
			[XmlElement(ElementName = "bns_set")] public List<ShortBonusSetInfo> BonusSets { get; set; }

			[XmlAttribute(AttributeName = "usr_cln_id")]
			public string UserClanId { get; set; }
		}


		[XmlRoot(ElementName = "bns_set")]
		public class ShortBonusSetInfo
		{
			[XmlElement(ElementName = "title")] public string Title { get; set; }

			/// <summary>
			/// Id and Type stay strings, so values are compared as text, not as numbers.
			/// </summary>
			[XmlAttribute(AttributeName = "id")] public string Id { get; set; }

			/// <summary>
			/// 1 – сет от игровых событий
			/// 2 – от моего клана
			/// 3 – от других кланов
			/// </summary>
			[XmlAttribute(AttributeName = "type")]
			public string Type { get; set; }

			/// <summary>
			/// user_represent - ‘Представляет пользователь’ – сет относится к клану этого персонажа
			/// player_artifact - 'Артефакт игрока'
			/// clan_more_than_ten_players - 'Бонусные сеты, относящиеся к кланам, в которых более 10 участников'
			/// bonusset - only clan 'Бонусные сеты этого клана'
			/// player_game - 'Бонусные сеты, относящиеся к игре'
			/// player_level - 'Бонусные сеты с привязкой к уровню'
			/// </summary>
			[XmlAttribute(AttributeName = "type_name")]
			public string TypeName { get; set; }
		}

		
		/// <summary>
		/// Full set reply; shares the root element name with BonusSetsRoot, so each reply must be
		/// parsed with the matching type.
		/// </summary>
		[XmlRoot(ElementName = "root")]
		public class FullBonusSetInfo
		{
			[XmlElement(ElementName = "level")] public List<BonusSubLevelInfo> BonusSubLevels { get; set; }

			[XmlAttribute(AttributeName = "usr_cln_id")]
			public string UserClanId { get; set; }
		}

		
		[XmlRoot(ElementName = "level")]
		public class BonusSubLevelInfo
		{
			[XmlElement(ElementName = "bnssets")] public List<BonusSubSetInfo> BonusSubSets { get; set; }

			[XmlAttribute(AttributeName = "id")] public string Id { get; set; }

			/// <summary>
			/// Kept as a string here, while the item's slots attribute below is parsed as int.
			/// </summary>
			[XmlAttribute(AttributeName = "slots")]
			public string Slots { get; set; }
		}

		
		[XmlRoot(ElementName = "bnssets")]
		public class BonusSubSetInfo : ImgAttributes
		{
			[XmlElement(ElementName = "item")] public List<BonusSubSetItem> Items { get; set; }

			/// <summary>
			/// Parsed as long, so a missing or non-numeric art_id on a sub-set makes
			/// deserialization fail.
			/// </summary>
			[XmlAttribute(AttributeName = "art_id")]
			public long ArtId { get; set; }

			[XmlAttribute(AttributeName = "title")]
			public string Title { get; set; }
		}

		
		[XmlRoot(ElementName = "item")]
		public class BonusSubSetItem : ImgAttributes
		{
			[XmlAttribute(AttributeName = "art_id")]
			public long ArtId { get; set; }

			[XmlAttribute(AttributeName = "title")]
			public string Title { get; set; }
			
			/// <summary>
			/// Slots and Level are int, so these attributes must be numeric in the reply.
			/// </summary>
			[XmlAttribute(AttributeName = "slots")]
			public int Slots { get; set; }
			
			[XmlAttribute(AttributeName = "level")]
			public int Level { get; set; }

			[XmlAttribute(AttributeName = "amount")]
			public string Amount { get; set; }

			[XmlAttribute(AttributeName = "cln_id")]
			public string ClanId { get; set; }

			/// <summary>
			/// Flag attributes stay raw strings; callers decide what counts as true.
			/// </summary>
			[XmlAttribute(AttributeName = "is_artifact")]
			public string IsArtifact { get; set; }
			
			[XmlAttribute(AttributeName = "is_game")]
			public string IsGame { get; set; }
		}
	}
}
