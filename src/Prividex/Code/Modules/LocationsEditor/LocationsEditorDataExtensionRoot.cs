/*
 * Describes an XML root whose type children deserialize into LocationsObjectType entries. Each
 * entry exposes its attributes and its description element through ILocationsObjectTypeData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Modules.Locations.Commons;

namespace Prividex.Code.Modules.LocationsEditor
{
    [XmlRoot(ElementName = "root")]
    public class LocationsEditorDataExtensionRoot
    {
        [XmlRoot(ElementName = "type")]
        public class LocationsObjectType : ILocationsObjectTypeData
        {
            [XmlElement(ElementName = "description")]
            public string Description { get; set; }
            [XmlAttribute(AttributeName = "id")]
            public int TypeId { get; set; }
            [XmlAttribute(AttributeName = "ts")]
            public string CacheBreaker { get; set; }
            [XmlAttribute(AttributeName = "hit_area")]
            public int Hit_area { get; set; }
            [XmlAttribute(AttributeName = "hitAreaUrl")]
            public string HitAreaUrl { get; set; }
            [XmlAttribute(AttributeName = "iconUrl")]
            public string IconUrl { get; set; }
            [XmlAttribute(AttributeName = "name")]
            public string Name { get; set; }
            [XmlAttribute(AttributeName = "title")]
            public string Title { get; set; }
            [XmlAttribute(AttributeName = "sortLayer")]
            public string EditorDisplayLayer { get; set; }
            /// <summary>
            /// Reload, Reload_period and No_quest are get-only with no XML mapping, so they stay
            /// null on every instance read here.
            /// </summary>
            public string Reload { get; }
            public string Reload_period { get; }
            public string No_quest { get; }

            /// <summary>
            /// Compares field by field with ordinal string equality. CacheBreaker and
            /// EditorDisplayLayer are not compared, so entries that differ only in ts or sortLayer
            /// count as equal. The three Reload fields are always null here, so a match also needs
            /// them to be null on the other side.
            /// </summary>
            public bool Compare(ILocationsObjectTypeData data)
            {
                return Description == data.Description &&
                    TypeId == data.TypeId &&
                    Hit_area == data.Hit_area &&
                    HitAreaUrl == data.HitAreaUrl &&
                    IconUrl == data.IconUrl &&
                    Name == data.Name &&
                    Title == data.Title &&
                    Reload == data.Reload &&
                    Reload_period == data.Reload_period &&
                    No_quest == data.No_quest;
            }
        }

        [XmlElement(ElementName = "type")]
        public List<LocationsObjectType> LocationsObjectsTypes { get; set; }
    }
}
