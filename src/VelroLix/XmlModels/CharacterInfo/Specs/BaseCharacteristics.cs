/*
 * Shared attribute set for modules and items: personal, equipment, bonus, power and total values,
 * each with a matching percentage.
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.CharacterInfo.Specs
{
	public class BaseCharacteristics
	{
		/// <summary>
		/// All values stay as raw strings; an absent attribute leaves its property null, and
		/// nothing is parsed into numbers here.
		/// </summary>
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
