/*
 * Data classes mapped by `XmlSerializer` onto the skill-tree reply. A root holds the user and
 * trees; each tree has slots and conts; each cont has ordered levels. Every value is kept as a
 * string, and callers convert numbers themselves. `Level` and `Cont` define value equality over
 * all their fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace VelroLix.SkillTree
{
    [XmlRootAttribute(ElementName = "user")]
    public class User
    {
        [XmlAttribute(AttributeName = "current_level")]
        public string Current_level { get; set; }

        [XmlAttribute(AttributeName = "selected_spells")]
        public string Selected_spells { get; set; }
    }

    [XmlRootAttribute(ElementName = "slot")]
    public class Slot
    {
        [XmlAttribute(AttributeName = "id")] public string Id { get; set; }

        [XmlAttribute(AttributeName = "parent")]
        public string Parent { get; set; }

        [XmlAttribute(AttributeName = "dx")] public string Dx { get; set; }

        [XmlAttribute(AttributeName = "dy")] public string Dy { get; set; }
    }

    [XmlRootAttribute(ElementName = "slots")]
    public class Slots
    {
        /// <summary>
        /// `XmlElement` on a list maps repeated &lt;slot&gt; children directly under &lt;slots&gt;,
        /// with no extra wrapper element.
        /// </summary>
        [XmlElement(ElementName = "slot")] public List<Slot> Slot { get; set; }
    }

    [XmlRootAttribute(ElementName = "level")]
    public class Level
    {
        [XmlElement(ElementName = "body")] public string Body { get; set; }

        [XmlAttribute(AttributeName = "mp1")] public string Mp1 { get; set; }

        [XmlAttribute(AttributeName = "mp2")] public string Mp2 { get; set; }

        [XmlAttribute(AttributeName = "mp3")] public string Mp3 { get; set; }

        [XmlAttribute(AttributeName = "pic")] public string Pic { get; set; }

        [XmlAttribute(AttributeName = "cost")] public string Cost { get; set; }

        /// <summary>
        /// Two levels are equal only when all six strings match exactly; null equals null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var level = obj as Level;
            return level != null &&
                   Body == level.Body &&
                   Mp1 == level.Mp1 &&
                   Mp2 == level.Mp2 &&
                   Mp3 == level.Mp3 &&
                   Pic == level.Pic &&
                   Cost == level.Cost;
        }

        public override int GetHashCode()
        {
            // Each field's hash is folded into the running value by multiply-and-add, so equal
            // levels always hash alike and field order matters.
            var hashCode = -1842461334;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Body);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Mp1);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Mp2);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Mp3);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Pic);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Cost);
            return hashCode;
        }
    }


    [XmlRootAttribute(ElementName = "cont")]
    public class Cont
    {
        [XmlElement(ElementName = "title")] public string Title { get; set; }

        /// <summary>
        /// The order of &lt;level&gt; elements is significant: the presenter picks the icon for
        /// level n at index n−1, and the list length is the node's maximum level.
        /// </summary>
        [XmlElement(ElementName = "level")] public List<Level> Level { get; set; }

        [XmlAttribute(AttributeName = "id")] public string Id { get; set; }

        /// <summary>
        /// A numeric string; the presenter parses it, compares it with the level count and writes
        /// the increased value back after an upgrade.
        /// </summary>
        [XmlAttribute(AttributeName = "cur_level")]
        public string Cur_level { get; set; }

        [XmlAttribute(AttributeName = "parent_level")]
        public string Parent_level { get; set; }

        public override bool Equals(object obj)
        {
            var cont = obj as Cont;
            // The default comparer for `List<Level>` compares references, not contents. Two conts
            // with separately deserialized but identical level lists are therefore unequal.
            return cont != null &&
                   Title == cont.Title &&
                   EqualityComparer<List<Level>>.Default.Equals(Level, cont.Level) &&
                   Id == cont.Id &&
                   Cur_level == cont.Cur_level &&
                   Parent_level == cont.Parent_level;
        }

        public override int GetHashCode()
        {
            var hashCode = 2033517710;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Title);
            // The list's hash is likewise per instance, consistent with the reference comparison
            // in `Equals`.
            hashCode = hashCode * -1521134295 + EqualityComparer<List<Level>>.Default.GetHashCode(Level);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Cur_level);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Parent_level);
            return hashCode;
        }
    }

    [XmlRootAttribute(ElementName = "conts")]
    public class Conts
    {
        /// <summary>
        /// Repeated &lt;cont&gt; children map straight into this list.
        /// </summary>
        [XmlElement(ElementName = "cont")] public List<Cont> Cont { get; set; }
    }

    [XmlRootAttribute(ElementName = "tree")]
    public class Tree
    {
        [XmlElement(ElementName = "title")] public string Title { get; set; }

        [XmlElement(ElementName = "slots")] public Slots Slots { get; set; }

        [XmlElement(ElementName = "conts")] public Conts Conts { get; set; }

        [XmlAttribute(AttributeName = "id")] public string Id { get; set; }
    }

    [XmlRootAttribute(ElementName = "root")]
    public class Root
    {
        /// <summary>
        /// True only when `Race_id` parses to 2. A null id converts to 0 and gives false; a
        /// non-numeric id throws `FormatException`.
        /// </summary>
        public bool IsBlue => Convert.ToInt32(Race_id) == 2;

        [XmlElement(ElementName = "user")] public User User { get; set; }

        [XmlElement(ElementName = "tree")] public List<Tree> Tree { get; set; }

        [XmlAttribute(AttributeName = "race_id")]
        public string Race_id { get; set; }

        [XmlAttribute(AttributeName = "gender_id")]
        public string Gender_id { get; set; }

        [XmlAttribute(AttributeName = "resetcost")]
        public string Resetcost { get; set; }

        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlAttribute(AttributeName = "background")]
        public string Background { get; set; }

        /// <summary>
        /// A decimal string; the node presenter blocks upgrades when it is 0 and writes back the
        /// value minus one after a successful upgrade.
        /// </summary>
        [XmlAttribute(AttributeName = "points")]
        public string Points { get; set; }

        [XmlAttribute(AttributeName = "cmbt_points")]
        public string Cmbt_points { get; set; }

        [XmlAttribute(AttributeName = "max_cmbt_points")]
        public string Max_cmbt_points { get; set; }

        [XmlAttribute(AttributeName = "buy_cmbt_point_price")]
        public string Buy_cmbt_point_price { get; set; }

        /// <summary>
        /// The address the node presenter posts upgrade requests to.
        /// </summary>
        [XmlAttribute(AttributeName = "SaveLnk")]
        public string SaveLnk { get; set; }

        /// <summary>
        /// Each node's `IconsPath` is combined with a level's `Pic` to load its icon.
        /// </summary>
        [XmlAttribute(AttributeName = "iconspath")]
        public string Iconspath { get; set; }
    }
}
