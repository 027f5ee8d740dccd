/*
 * Maps a stats XML element to a list of Stat values. The impr_pics attribute is parsed into a list
 * of ints as it is set.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "stat")]
    public struct Stat : IItemStatData
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        [XmlAttribute(AttributeName = "val")]
        public string Value { get; set; }
        [XmlAttribute(AttributeName = "ability_id")]
        public long AbilityId { get; set; }
        [XmlAttribute(AttributeName = "impr_value")]
        public string ImprovementValue { get; set; }
        /// <summary>
        /// Filled only by the impr_pics setter. It is null until a non-empty impr_pics value is
        /// read.
        /// </summary>
        public List<int> ImprovementPicturesListing { get; set; }

        private string imprPicsCommaSeparated; 
        [XmlAttribute(AttributeName = "impr_pics")]
        public string ImprPicsCommaSeparated
        {
            get => imprPicsCommaSeparated;
            // A null or empty value is ignored, so both the string and the list keep their earlier
            // values. "4,7,12" becomes [4, 7, 12], while a non-numeric or empty segment, as in
            // "4,,12", makes int.Parse throw a FormatException.
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    imprPicsCommaSeparated = value;
                    ImprovementPicturesListing = Array.ConvertAll(value.Split(','), int.Parse).ToList();
                }
            }
        }

        [XmlElement(ElementName = "impr_pic")]
        public ImprPic ImprPic { get; set; }
        [XmlAttribute(AttributeName = "add_val")]
        public string AddVal { get; set; }
    }
    [XmlRoot(ElementName = "stats")]
    public struct Stats
    {
        [XmlElement(ElementName = "stat")]
        public List<Stat> StatsList { get; set; }
    }
}
