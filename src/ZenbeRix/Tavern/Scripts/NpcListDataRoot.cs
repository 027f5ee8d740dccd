/*
 * Maps the tavern's NPC list XML onto objects through XmlSerializer attributes. The root element
 * carries an error code and the title and building picture shown above the list. It also holds one
 * npc element per character.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.Tavern.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class NpcListDataRoot
    {
        [XmlAttribute(AttributeName = "error")] public string Error { get; set; }
        [XmlElement(ElementName = "title")] public string Title { get; set; }
        [XmlElement(ElementName = "bld_picture")] public string BldPicture { get; set; }
        /// <summary>
        /// Every npc element directly under the root becomes one NpcData entry, in document order.
        /// TavernNpcListCompound turns each entry into an NpcModel.
        /// </summary>
        [XmlElement(ElementName = "npc")] public List<NpcData> NpcCollection { get; set; }
    }

    [XmlRoot(ElementName = "npc")]
    public class NpcData
    {
        [XmlAttribute(AttributeName = "id")] public int Id { get; set; }
        [XmlAttribute(AttributeName = "title")] public string Title { get; set; }
        [XmlAttribute(AttributeName = "race")] public int Race { get; set; }
        [XmlAttribute(AttributeName = "graphics")] public string Graphics { get; set; }
        [XmlElement(ElementName = "description")] public string Description { get; set; }
        [XmlAttribute(AttributeName = "action")] public string Action { get; set; }
        [XmlAttribute(AttributeName = "active_from")] public long ActiveFrom { get; set; }
        /// <summary>
        /// Read as Unix seconds when the item shows an end time. A value of 0 hides the time label.
        /// </summary>
        [XmlAttribute(AttributeName = "active_to")] public long ActiveTo { get; set; }
        [XmlAttribute(AttributeName = "bldNpc")] public int BldNpc { get; set; }
        [XmlAttribute(AttributeName = "dialogs_avail")] public int DialogsAvail { get; set; }
        /// <summary>
        /// Decides which QuestIcons sprite is shown, as a 1-based index.
        /// </summary>
        [XmlAttribute(AttributeName = "quest_status")] public int QuestStatus { get; set; }
    }
}
