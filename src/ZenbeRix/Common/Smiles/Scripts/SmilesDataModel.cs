/*
 * Gives the XML serializer the shape of a smile list: a smiles root whose smile children carry
 * attributes that fill Smile's properties. EvenWidth and EvenHeight round Width and Height up to
 * an even number on first read and cache the result.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.Common.Smiles.Scripts
{
    [XmlRoot(ElementName = "smiles")]
    public class SmilesDataRoot
    {
        [XmlElement(ElementName = "smile")]
        public List<Smile> Smiles { get; set; }
    }

    [XmlRoot(ElementName = "smile")]
    public class Smile
    {
        [XmlAttribute(AttributeName = "code")]
        public string Code { get; set; }
        [XmlAttribute(AttributeName = "flags")]
        public int Flags { get; set; }
        [XmlAttribute(AttributeName = "height")]
        public int Height { get; set; }
        [XmlAttribute(AttributeName = "width")]
        public int Width { get; set; }

        /// <summary>
        /// Example: a Width of 15 gives 16 and a Width of 16 stays 16. Zero marks the cache as
        /// empty, so a Width of 0 is recomputed on every read and returns 0. If Width changes after
        /// the first read, the old cached value is still returned.
        /// </summary>
        public int EvenWidth
        {
            get
            {
                if (evenWidth == 0)
                {
                    evenWidth = Width;
                    while (evenWidth % 2 != 0)
                    {
                        evenWidth++;
                    }
                }
                return evenWidth;
            }
        }

        /// <summary>
        /// Same rounding and caching as EvenWidth, applied to Height.
        /// </summary>
        public int EvenHeight
        {
            get
            {
                if (evenHeight == 0)
                {
                    evenHeight = Height;
                    while (evenHeight % 2 != 0)
                    {
                        evenHeight++;
                    }
                }
                return evenHeight;
            }
        }

        [XmlAttribute(AttributeName = "filename")]
        public string Filename { get; set; }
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

        /// <summary>
        /// These private fields have no XmlAttribute, so the serializer leaves them alone; zero
        /// means the value is not computed yet.
        /// </summary>
        private int evenWidth = 0;
        private int evenHeight = 0;
    }
}
