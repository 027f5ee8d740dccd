/*
 * Deserializes the quest waypoint answer. The root's id, status and active attributes describe the
 * quest. Each waypoint element becomes one Waypoint with its level, map cell, coordinates and bot
 * type as raw strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Location.QuestArrow
{
    /// <summary>xml/questxml.php?t=quest_waypoints: the quest followed and its waypoints.</summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "status")]
        public string Status { get; set; }

        [XmlAttribute(AttributeName = "active")]
        public string Active { get; set; }

        /// <summary>
        /// Stays null when the element is missing. Its list is null when there are no waypoint
        /// children, since neither has an initializer.
        /// </summary>
        [XmlElement(ElementName = "waypoints")]
        public Waypoints Waypoints { get; set; }
    }

    public class Waypoints
    {
        [XmlElement(ElementName = "waypoint")]
        public List<Waypoint> Waypoint { get; set; }
    }

    public class Waypoint
    {
        [XmlAttribute(AttributeName = "questActive")]
        public string QuestActive { get; set; }

        [XmlAttribute(AttributeName = "questWayLvl")]
        public string QuestWayLvl { get; set; }

        [XmlAttribute(AttributeName = "questWayLocX")]
        public string QuestWayLocX { get; set; }

        [XmlAttribute(AttributeName = "questWayLocY")]
        public string QuestWayLocY { get; set; }

        [XmlAttribute(AttributeName = "questWayCoords")]
        public string QuestWayCoords { get; set; }

        [XmlAttribute(AttributeName = "questWayBotType")]
        public string QuestWayBotType { get; set; }
    }
}
