/*
 * Editor-creatable asset holding an XmlNode reference via ValueBase storage.
 */
namespace VelroLix
{
	using System.Xml;
	using UnityEngine;

	[CreateAssetMenu(fileName = "XmlNodeValue", menuName = "ElteDex/Values/Simple/XmlNodeValue")]
	public class XmlNodeValue : ValueBase<XmlNode>
	{

	}
}
