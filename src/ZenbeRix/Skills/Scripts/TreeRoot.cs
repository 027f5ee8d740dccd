/*
 * Maps the skill tree XML reply onto classes for XmlSerializer: a root with user data, schools of
 * slots and spells, the base and selected spells, and reset, point and path attributes. Each spell
 * holds a list of levels with costs, a picture, attributes and descriptions. The names in the
 * attributes must match the XML exactly, since the serializer binds elements and attributes by
 * them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.Skills.Scripts
{
    /// <summary>
    /// Schools bind to repeated "tree" elements directly under the root with no wrapper, unlike
    /// selected spells, which sit inside "selected_spells".
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class TreeRoot
    {
        [XmlElement(ElementName = "user")]
        public User User { get; set; }

        [XmlElement(ElementName = "tree")]
        public List<School> Schools { get; set; }

        [XmlElement(ElementName = "base_spell")]
        public Spell BaseSpell { get; set; }
        
        [XmlElement(ElementName = "selected_spells")]
        public SelectedSpellList SelectedSpells { get; set; }

        /// <summary>
        /// Numeric attributes left out of the XML keep 0, while text that does not parse as a
        /// number makes deserialization fail; string-typed attributes keep the raw text instead.
        /// </summary>
        [XmlAttribute(AttributeName = "race_id")]
        public int RaceId { get; set; }

        [XmlAttribute(AttributeName = "gender_id")]
        public int GenderId { get; set; }

        /// <summary>
        /// The reset cost is read as a long, while the artifact reset values stay text.
        /// </summary>
        [XmlAttribute(AttributeName = "resetcost")]
        public long ResetCost { get; set; }

        [XmlAttribute(AttributeName = "reset_art_id")]
        public string ResetArtId { get; set; }

        [XmlAttribute(AttributeName = "reset_art_cost")]
        public string ResetArtCost { get; set; }

        [XmlAttribute(AttributeName = "reset_art_cnt")]
        public string ResetArtCount { get; set; }

        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlAttribute(AttributeName = "background")]
        public string Background { get; set; }

        [XmlAttribute(AttributeName = "points")]
        public int Points { get; set; }

        [XmlAttribute(AttributeName = "cmbt_points")]
        public int CombatPoints { get; set; }

        [XmlAttribute(AttributeName = "max_cmbt_points")]
        public int MaxCombatPoints { get; set; }

        [XmlAttribute(AttributeName = "buy_cmbt_point_price")]
        public string BuyCombatPointPrice { get; set; }

        [XmlAttribute(AttributeName = "SaveLnk")]
        public string SaveLnk { get; set; }

        [XmlAttribute(AttributeName = "iconspath")]
        public string Iconspath { get; set; }
    }

    /// <summary>
    /// Spells sit under a "conts" wrapper and slots under "slots", each a wrapper class holding the
    /// repeated child elements.
    /// </summary>
    [XmlRoot(ElementName = "tree")]
    public class School
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "slots")]
        public SlotList Slots { get; set; }

        [XmlElement(ElementName = "conts")]
        public SpellList Spells { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Parsed as an XML boolean, so the attribute must be true, false, 1 or 0.
        /// </summary>
        [XmlAttribute(AttributeName = "list")]
        public bool IsList { get; set; }
    }
    
    [XmlRoot(ElementName = "selected_spells")]
    public class SelectedSpellList
    {
        [XmlElement(ElementName = "selected_spell")]
        public List<Spell> Spells { get; set; }
    }

    [XmlRoot(ElementName = "conts")]
    public class SpellList
    {
        [XmlElement(ElementName = "cont")]
        public List<Spell> Spells { get; set; }
    }

    /// <summary>
    /// Levels are indexed by CurLevel minus one when a selected cell draws its icon, so cur_level
    /// is one-based there, with 0 treated like 1.
    /// </summary>
    [XmlRoot(ElementName = "cont")]
    public class Spell
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "level")]
        public List<Level> Levels { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "abi_id")]
        public int AbiId { get; set; }

        [XmlAttribute(AttributeName = "cur_level")]
        public int CurLevel { get; set; }

        /// <summary>
        /// Kept as text, so callers must parse the parent level, inactive flag and time left
        /// themselves.
        /// </summary>
        [XmlAttribute(AttributeName = "parent_level")]
        public string ParentLevel { get; set; }

        [XmlAttribute(AttributeName = "inactive")]
        public string IsInactive { get; set; }

        [XmlAttribute(AttributeName = "time_left")]
        public string TimeLeft { get; set; }
    }

    /// <summary>
    /// One entry per spell level; Pic is appended to a base URL and NoActive is compared with "1"
    /// to grey a selected cell.
    /// </summary>
    [XmlRoot(ElementName = "level")]
    public class Level
    {
        [XmlElement(ElementName = "body")]
        public string Body { get; set; }

        [XmlElement(ElementName = "attributes")]
        public Attributes Attributes { get; set; }

        [XmlElement(ElementName = "attributes_description")]
        public AttributesDescriptions AttributesDescriptions { get; set; }

        [XmlAttribute(AttributeName = "mp1")]
        public int Mp1 { get; set; }

        [XmlAttribute(AttributeName = "mp2")]
        public int Mp2 { get; set; }

        [XmlAttribute(AttributeName = "mp3")]
        public int Mp3 { get; set; }

        [XmlAttribute(AttributeName = "pic")]
        public string Pic { get; set; }

        [XmlAttribute(AttributeName = "cost")]
        public int Cost { get; set; }

        [XmlAttribute(AttributeName = "art_id")]
        public string ArtId { get; set; }
        
        /// <summary>
        /// Unlike art_id, this count is numeric and must parse as an integer.
        /// </summary>
        [XmlAttribute(AttributeName = "have_art_cnt")]
        public int ItemsPlayerHave { get; set; }

        [XmlAttribute(AttributeName = "no_active")]
        public string NoActive { get; set; }

        [XmlAttribute(AttributeName = "chrs_id")]
        public string СharacteristicId { get; set; }

        [XmlAttribute(AttributeName = "have_chrs")]
        public string СharacteristicHas { get; set; }

        [XmlAttribute(AttributeName = "chrs_title")]
        public string СharacteristicTitle { get; set; }
    }
    
    /// <summary>
    /// Attribute items reuse FullItemData, so their markup follows that type's mapping.
    /// </summary>
    [XmlRoot(ElementName = "attributes")]
    public class Attributes
    {
        [XmlElement(ElementName = "item")]
        public List<FullItemData> Items { get; set; }
    }

 [XmlRoot(ElementName = "attributes_description")]
    public class AttributesDescriptions
    {
        [XmlElement(ElementName = "item")]
        public List<AttributesDescription> Items { get; set; }
    }


    /// <summary>
    /// Each description carries its artifact id as an attribute, read as a long, and its title and
    /// description as child elements.
    /// </summary>
    [XmlRoot(ElementName = "item")]
    public class AttributesDescription
    {
        [XmlAttribute(AttributeName = "art_id")]
        public long ArtId { get; set; }
        
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
    }
    
    [XmlRoot(ElementName = "slots")]
    public class SlotList
    {
        [XmlElement(ElementName = "slot")]
        public List<Slot> Slots { get; set; }
    }
    
    /// <summary>
    /// Parent, Dx and Dy must parse as integers; user_level stays text.
    /// </summary>
    [XmlRoot(ElementName = "slot")]
    public class Slot
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "parent")]
        public int Parent { get; set; }

        [XmlAttribute(AttributeName = "dx")]
        public int Dx { get; set; }

        [XmlAttribute(AttributeName = "dy")]
        public int Dy { get; set; }

        [XmlAttribute(AttributeName = "user_level")]
        public string UserLevel { get; set; }
    }

    /// <summary>
    /// Both user values are kept as text, so the current level and the selected spells value need
    /// parsing by the reader.
    /// </summary>
    [XmlRoot(ElementName = "user")]
    public class User
    {
        [XmlAttribute(AttributeName = "current_level")]
        public string CurrentLevel { get; set; }

        [XmlAttribute(AttributeName = "selected_spells")]
        public string SelectedSpells { get; set; }
    }
}
