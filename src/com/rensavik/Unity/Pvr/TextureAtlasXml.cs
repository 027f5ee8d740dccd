/*
 * One atlas image and the ordered frames cut from it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace com.rensavik.Unity.Pvr {
    [XmlRoot(ElementName="TextureAtlas")]
    public class TextureAtlasXml { 
        [XmlElement(ElementName="sprite")] 
        public List<SpriteXml> Sprites { get; set; }
        /// <summary>
        /// Resolved relative to the folder of the sequence XML.
        /// </summary>
        [XmlAttribute(AttributeName="imagePath")]
        public string ImagePath { get; set; }
        /// <summary>
        /// The atlas size in pixels, which divides sprite rectangles into the fractions
        /// PvrImageSequence uses.
        /// </summary>
        [XmlAttribute(AttributeName="width")]
        public int Width { get; set; }
        [XmlAttribute(AttributeName="height")]
        public int Height { get; set; } 
    }
}
