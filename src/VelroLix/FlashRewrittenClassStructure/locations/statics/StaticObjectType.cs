/*
 * Builds an object type from an XML node's child elements, or leaves every field at its default
 * when the node is null, as the types manager does for placeholder types. A missing child element
 * makes SelectSingleNode return null and the read throw.
 */
using System.Xml;
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.statics
{
    public class StaticObjectType
    {
        public uint Id;
        public string Name;
        public string HitAreaUrlBase;
        public string IconUrl;
        public string Title;
        public string Description;

        public bool Reload;
        public bool NoQuest;

        public StaticObjectType(XmlNode xml)
        {
            if (xml == null) return;
            Id = System.Convert.ToUInt32(xml.SelectSingleNode("id").InnerText);
            HitAreaUrlBase = xml.SelectSingleNode("hitAreaUrlBase").InnerText;
            IconUrl = xml.SelectSingleNode("iconUrl").InnerText;
            Name = xml.SelectSingleNode("name").InnerText;
            // An empty name falls back to HitAreaUrlBase.
            Name = !string.IsNullOrEmpty(Name) ? Name : Name = HitAreaUrlBase;
            Title = xml.SelectSingleNode("title").InnerText;
            Description = xml.SelectSingleNode("description").InnerText;

            // True only for the exact text "1".
            Reload = xml.SelectSingleNode("reload").InnerText == "1";
            NoQuest = xml.SelectSingleNode("no_quest").InnerText == "1";
        }
    }
}
