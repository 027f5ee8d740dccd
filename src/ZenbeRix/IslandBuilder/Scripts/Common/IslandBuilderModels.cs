using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.IslandBuilder.Scripts.Common
{
    /// <summary>
    /// One tab of the island builder: the subtitle and description its tab controller shows.
    /// </summary>
    public class IslandBuilderTab
    {
        public string SubTitle { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Reply of xml/island_build.php?mode=info: the buildings, each with its levels.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class InfoTabRoot
    {
        [XmlElement(ElementName = "building")]
        public List<InfoTabBuilding> Buildings { get; set; }
    }

    [XmlRoot(ElementName = "building")]
    public class InfoTabBuilding
    {
        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "level")]
        public List<BuildLevel> BuildLevels { get; set; }
    }

    [XmlRoot(ElementName = "level")]
    public class BuildLevel
    {
        [XmlAttribute(AttributeName = "level")]
        public int Level { get; set; }

        /// <summary>
        /// The picture's path under files/ on the statics host.
        /// </summary>
        [XmlAttribute(AttributeName = "pic")]
        public string Pic { get; set; }

        /// <summary>
        /// The resources the level takes.
        /// </summary>
        [XmlAttribute(AttributeName = "res_max_value")]
        public long ResMaxValue { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Reply of xml/island_build.php?mode=raiting: the contributors and the player's own row.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class RatingTabRoot
    {
        [XmlElement(ElementName = "user")]
        public List<User> Users { get; set; }

        [XmlElement(ElementName = "personal")]
        public User Personal { get; set; }
    }

    [XmlRoot(ElementName = "user")]
    public class User
    {
        [XmlAttribute(AttributeName = "uid")]
        public long Uid { get; set; }

        [XmlAttribute(AttributeName = "place")]
        public int Place { get; set; }

        [XmlAttribute(AttributeName = "nick")]
        public string Nick { get; set; }

        [XmlAttribute(AttributeName = "month_value")]
        public int MonthValue { get; set; }

        [XmlAttribute(AttributeName = "full_value")]
        public int FullValue { get; set; }

        /// <summary>
        /// 1 for a member of the player's clan.
        /// </summary>
        [XmlAttribute(AttributeName = "in_clan")]
        public int InClan { get; set; }
    }

    /// <summary>
    /// Reply of xml/island_build.php?mode=res: the resources one may give, the player's and the clan's income.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class ResourcesTabRoot
    {
        [XmlElement(ElementName = "res")]
        public List<Res> Res { get; set; }

        [XmlAttribute(AttributeName = "res_user_income")]
        public string ResUserIncome { get; set; }

        [XmlAttribute(AttributeName = "res_clan_income")]
        public string ResClanIncome { get; set; }
    }

    [XmlRoot(ElementName = "res")]
    public class Res
    {
        [XmlAttribute(AttributeName = "id")]
        public long Id { get; set; }

        [XmlAttribute(AttributeName = "art_id")]
        public long ArtId { get; set; }

        /// <summary>
        /// How many the player holds.
        /// </summary>
        [XmlAttribute(AttributeName = "amount")]
        public int Amount { get; set; }
    }
}
