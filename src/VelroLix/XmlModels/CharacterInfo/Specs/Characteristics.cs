/*
 * Models the chrs element as a list of characteristics. Each has a title, optional module
 * children, and the same value attributes the module classes share. Its chrs_id attribute is read
 * as Id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	[XmlRootAttribute(ElementName = "chrs")]
	public class Characteristics
	{
		[XmlElement(ElementName = "chr")]
		public List<Сharacteristic> List { get; set; }
	}

	/// <summary>
	/// Repeats the shared value attributes rather than deriving from the base class, so a change to
	/// those attribute names must be made in both places.
	/// </summary>
	[XmlRootAttribute(ElementName = "chr")]

	public class Сharacteristic
	{
		[XmlElement(ElementName = "title")]
		public string Title { get; set; }

		/// <summary>
		/// Absent module elements leave their property null, so readers must check each one before
		/// use.
		/// </summary>
		[XmlElement(ElementName = "bases")]
		public Bases Bases { get; set; }

		[XmlElement(ElementName = "awards")]
		public Awards Awards { get; set; }

		[XmlElement(ElementName = "equips")]
		public Equips Equips { get; set; }

		[XmlElement(ElementName = "addchrs")]
		public AddChrs AddChrs { get; set; }

		[XmlElement(ElementName = "effects")]
		public Effects Effects { get; set; }

		[XmlAttribute(AttributeName = "chrs_id")]
		public string Id { get; set; }

		[XmlAttribute(AttributeName = "pers")]
		public string Pers { get; set; }

		[XmlAttribute(AttributeName = "equip")]
		public string Equip { get; set; }

		[XmlAttribute(AttributeName = "bonus")]
		public string Bonus { get; set; }

		[XmlAttribute(AttributeName = "power")]
		public string Power { get; set; }

		[XmlAttribute(AttributeName = "total")]
		public string Total { get; set; }

		[XmlAttribute(AttributeName = "pers_procent")]
		public string PersProcent { get; set; }

		[XmlAttribute(AttributeName = "equip_procent")]
		public string EquipProcent { get; set; }

		[XmlAttribute(AttributeName = "bonus_procent")]
		public string BonusProcent { get; set; }

		[XmlAttribute(AttributeName = "power_procent")]
		public string PowerProcent { get; set; }

		[XmlAttribute(AttributeName = "total_procent")]
		public string TotalProcent { get; set; }
	}
}
