using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Modules.Locations.Commons;

namespace Prividex.Code.Modules.Locations.DataExtensionProvider.Abstractions
{
    /// <summary>
    /// Fetches what the server adds to a location (its title and its objects' types); a request for
    /// several locations may be batched. Without tryCache the server is asked again.
    /// </summary>
    public interface ILocationsDataExtensionProvider
    {
        void FetchDataExtensionForLocation(int locationId, Action<LocationDataExtensionRoot> dataHandler, bool tryCache = false);
        void RemoveHandlerForLocation(int locationId, Action<LocationDataExtensionRoot> successHandler);
    }

    /// <summary>
    /// The answer of xml/locationxml.php?t=objecttype: a "location" element per location asked for.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class LocationsDataExtensionRoot
    {
        [XmlElement(ElementName = "location")]
        public List<LocationDataExtensionRoot> Locations { get; set; }
    }

    public class LocationDataExtensionRoot
    {
        [XmlAttribute(AttributeName = "id")]
        public int LocID { get; set; }
        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }
        /// <summary>
        /// Present is "1" while the location has an object that changes by itself, so it is fetched again
        /// from time to time.
        /// </summary>
        [XmlElement(ElementName = "period_object")]
        public LocPeriodObject LocPeriodObject { get; set; }
        [XmlElement(ElementName = "objects")]
        public LocObjects LocObjects { get; set; } = new LocObjects();
    }

    public class LocPeriodObject
    {
        [XmlAttribute(AttributeName = "present")]
        public string Present { get; set; }
    }

    public class LocObjects
    {
        [XmlElement(ElementName = "type")]
        public List<LocObjectType> ListTypes { get; set; } = new List<LocObjectType>();
    }

    /// <summary>
    /// One object type, read from a "type" element as the editor's list has it.
    /// </summary>
    public class LocObjectType : ILocationsObjectTypeData
    {
        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public int TypeId { get; set; }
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
        [XmlAttribute(AttributeName = "reload")]
        public string Reload { get; set; }
        [XmlAttribute(AttributeName = "reload_period")]
        public string Reload_period { get; set; }
        [XmlAttribute(AttributeName = "no_quest")]
        public string No_quest { get; set; }

        public bool Compare(ILocationsObjectTypeData data)
        {
            return Description == data.Description && TypeId == data.TypeId && Hit_area == data.Hit_area &&
                   HitAreaUrl == data.HitAreaUrl && IconUrl == data.IconUrl && Name == data.Name && Title == data.Title &&
                   Reload == data.Reload && Reload_period == data.Reload_period && No_quest == data.No_quest;
        }
    }
}
