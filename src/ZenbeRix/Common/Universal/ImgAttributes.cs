/*
 * Holds image attributes for an XML element: a general img value plus separate values for unity,
 * webgl, desktop, ios and android.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeRix.Common.Universal {
	[Serializable]
	public class ImgAttributes
	{
		/// <summary>
		/// Each attribute is read on its own, so any of them may be null when the element omits it.
		/// </summary>
		[XmlAttribute(AttributeName = "img")]
		public string Img { get; set; }
		[XmlAttribute(AttributeName = "img_unity")]
		public string ImgUnity { get; set; }
		[XmlAttribute(AttributeName = "img_webgl")]
		public string ImgWebgl { get; set; }
		[XmlAttribute(AttributeName = "img_desktop")]
		public string ImgDesktop { get; set; }
		[XmlAttribute(AttributeName = "img_ios")]
		public string ImgIos { get; set; }
		[XmlAttribute(AttributeName = "img_android")]
		public string ImgAndroid { get; set; }
	}
}
