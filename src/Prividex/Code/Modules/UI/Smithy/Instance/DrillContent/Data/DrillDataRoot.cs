/*
 * XmlSerializer types for the drill data reply. The "root" element holds the full drill items
 * list, the drill list, the drillable items, the colour list, an error attribute and a relax
 * attribute. Repeated child elements map straight into List properties without wrapper elements.
 * Int and bool attributes that are absent stay at their defaults of 0 and false.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data
{
    [XmlRoot(ElementName = "root")]
    public class DrillDataRoot
    {
		[XmlElement(ElementName = "drills_all")]
		public DrillsAll DrillsAll { get; set; }

		[XmlElement(ElementName = "drills")]
		public Drills Drills { get; set; }

		[XmlElement(ElementName = "items")]
		public Items Items { get; set; }

		[XmlElement(ElementName = "colors")]
		public Colors Colors { get; set; }

		[XmlAttribute(AttributeName = "error")]
		public string Error { get; set; }

		/// <summary>
		/// DrillSelectionSubContentCompound reads this as the remaining rest time. Any value above
		/// zero dims and blocks the drill controls and shows a countdown.
		/// </summary>
		[XmlAttribute(AttributeName = "relax")]
		public int Relax { get; set; }
    }

    [XmlRoot(ElementName = "drills_all")]
    public class DrillsAll
	{
	    /// <summary>
	    /// Holds full item records for each "item" child of "drills_all".
	    /// </summary>
	    [XmlElement(ElementName = "item")]
	    public List<FullItemData> List { get; set; }
	}
    
    [XmlRoot(ElementName = "drills")]
    public class Drills
	{

		[XmlElement(ElementName = "drill")]
		public List<Drill> List { get; set; }
	}

	[XmlRoot(ElementName = "drill")]
	public class Drill
	{
		[XmlElement(ElementName = "name")]
		public string Name { get; set; }

		[XmlElement(ElementName = "descr")]
		public string Descr { get; set; }

		/// <summary>
		/// This text is compared with a DrillItemData.ColorText by exact, case-sensitive string
		/// equality to pick the drills that fit an item.
		/// </summary>
		[XmlElement(ElementName = "color")]
		public string ColorText { get; set; }

		/// <summary>
		/// The drill times of the selected drills are summed to give the total time that is shown.
		/// </summary>
		[XmlElement(ElementName = "drill_time")]
		public int DrillTime { get; set; }

		/// <summary>
		/// Kept as a string and sent unchanged as the value of a "drills[i]" request parameter.
		/// </summary>
		[XmlAttribute(AttributeName = "id")]
		public string Id { get; set; }

		[XmlAttribute(AttributeName = "img")]
		public string Img { get; set; }

		[XmlAttribute(AttributeName = "art_id")]
		public string ArtId { get; set; }
	}
    

    [XmlRoot(ElementName = "items")]
    public class Items
    {
        [XmlElement(ElementName = "item")]
        public List<DrillItemData> List { get; set; }
    }
    
    [XmlRoot(ElementName = "item")]
    public class DrillItemData
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        
        [XmlElement(ElementName = "descr")]
        public string Descr { get; set; }

        [XmlElement(ElementName = "color")]
        public string ColorText { get; set; }

        /// <summary>
        /// Formatted with ToString and sent as the "item_id" request parameter.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public long Id { get; set; }
        
        [XmlAttribute(AttributeName = "img")]
        public string Img { get; set; }
        
        /// <summary>
        /// Mapped from the "drill" attribute. It caps how many drills the stepper allows: with 3
        /// slots and 5 matching drills, the maximum is 3.
        /// </summary>
        [XmlAttribute(AttributeName = "drill")]
        public int SlotsCount { get; set; }
    }

    [XmlRoot(ElementName = "color")]
    public class ColorData
    {
        [XmlAttribute(AttributeName = "know")]
        public bool Know { get; set; }

        /// <summary>
        /// Holds the element's inner text. The "know" flag comes from the attribute on the same
        /// element.
        /// </summary>
        [XmlText]
        public string ColorText { get; set; }
    }

    [XmlRoot(ElementName = "colors")]
    public class Colors
    {
        [XmlElement(ElementName = "color")]
        public List<ColorData> List { get; set; }
    }
}
