/*
 * Root model for error answers; IsError is true only when the error attribute is present,
 * non-empty and not "0".
 */
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Error
{
	[XmlRoot( ElementName = "root" )]
	public class Root
	{
		public bool IsError => !string.IsNullOrEmpty( Error ) && Error != "0"; // если ошибки нет, то Error = "0"

		[XmlAttribute( AttributeName = "error" )]
		public string Error { get; set; }
	}
}
