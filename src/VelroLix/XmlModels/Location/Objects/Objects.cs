/*
 * Maps three XML answers about a location's map objects. The full answer nests, per location, its
 * coordinates, title, object types, actions and a marker for periodic objects. The two editor
 * answers list types or actions straight under the root. They reuse the same Type and Action
 * classes, so a type or action element parses identically in all three answers. No list has an
 * initializer, so a missing or childless element yields null rather than an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Location.Objects
{
    /// <summary>xml/locationxml.php?t=objecttype: each location's title, place, object types and their actions.</summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        /// <summary>
        /// One entry per location element, in document order.
        /// </summary>
        [XmlElement(ElementName = "location")]
        public List<Location> Location { get; set; }
    }

    public class Location
    {
        /// <summary>
        /// The properties are renamed, but only the attribute names id, x and y decide what gets
        /// read.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string LocID { get; set; }

        [XmlAttribute(AttributeName = "x")]
        public string LocX { get; set; }

        [XmlAttribute(AttributeName = "y")]
        public string LocY { get; set; }

        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// The objects element's children are named type, which is why they land in
        /// Locobjects.Type.
        /// </summary>
        [XmlElement(ElementName = "objects")]
        public Locobjects Locobjects { get; set; }

        [XmlElement(ElementName = "actions")]
        public Actions Actions { get; set; }

        /// <summary>
        /// Null when the location has no period_object element.
        /// </summary>
        [XmlElement(ElementName = "period_object")]
        public LocPeriodObject LocPeriodObject { get; set; }
    }

    public class Locobjects
    {
        [XmlElement(ElementName = "type")]
        public List<Type> Type { get; set; }
    }

    /// <summary>A map object's type.</summary>
    public class Type
    {
        /// <summary>
        /// Every attribute is kept as text, and a missing attribute gives null.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }

        [XmlAttribute(AttributeName = "description")]
        public string Description { get; set; }

        [XmlAttribute(AttributeName = "hitarea")]
        public string HitAreaUrl { get; set; }

        [XmlAttribute(AttributeName = "icon")]
        public string IconUrl { get; set; }

        /// <summary>
        /// Reload, No_quest and Reload_period are raw strings, and their parsing is left to the
        /// reader.
        /// </summary>
        [XmlAttribute(AttributeName = "reload")]
        public string Reload { get; set; }

        [XmlAttribute(AttributeName = "no_quest")]
        public string No_quest { get; set; }

        [XmlAttribute(AttributeName = "reload_period")]
        public string Reload_period { get; set; }
    }

    public class Actions
    {
        [XmlElement(ElementName = "action")]
        public List<Action> Action { get; set; }
    }

    /// <summary>An object's action.</summary>
    public class Action
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Obj_type stays as the attribute's text, and matching it against a Type is up to the
        /// reader.
        /// </summary>
        [XmlAttribute(AttributeName = "obj_type")]
        public string Obj_type { get; set; }
    }

    /// <summary>Whether the location has objects that come and go (reloaded periodically).</summary>
    public class LocPeriodObject
    {
        [XmlAttribute(AttributeName = "present")]
        public string Present { get; set; }
    }
}

namespace VelroLix.XmlModels.Location.ObjectTypes.Editor
{
    /// <summary>The staff editor's object types of a location (mods/scripts/locobjectsxml.php?t=objecttype).</summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        /// <summary>
        /// Objects.Type resolves to the class above through the enclosing Location namespace. A
        /// change to Type's attributes therefore changes both this answer and the per-location one.
        /// </summary>
        [XmlElement(ElementName = "type")]
        public List<Objects.Type> Type { get; set; }
    }
}

namespace VelroLix.XmlModels.Location.ObjectActions.Editor
{
    /// <summary>The staff editor's object actions (mods/scripts/locobjectsxml.php?t=actions).</summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        /// <summary>
        /// Shares Objects.Action with the per-location actions, so both answers parse the same
        /// attributes.
        /// </summary>
        [XmlElement(ElementName = "action")]
        public List<Objects.Action> Action { get; set; }
    }
}
