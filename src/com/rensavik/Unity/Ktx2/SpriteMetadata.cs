/*
 * Describes the XML that the sequence classes read. A TextureAtlases root holds TextureAtlas
 * elements, each with imagePath, width and height attributes and with sprite children whose short
 * attribute names map to the properties below.
 */
using System.Collections.Generic;

namespace com.rensavik.Unity.Ktx2
{
    [System.Xml.Serialization.XmlRoot(ElementName = "sprite")]
    public class SpriteMetadata
    {
        [System.Xml.Serialization.XmlAttribute(AttributeName = "n")]
        public string Name { get; set; }

        /// <summary>
        /// X, Y, W and H give the frame's pixel rectangle inside the atlas; the sequences turn them
        /// into UVs or a sprite rect.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "x")]
        public int X { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "y")]
        public int Y { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "w")]
        public int W { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "h")]
        public int H { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "oX")]
        public int OX { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "oY")]
        public int OY { get; set; }

        /// <summary>
        /// OCX and OCY are read as the frame's offset: the image sequence moves its container by
        /// them, and the sprite sequence shifts the pivot by them.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "oCX")]
        public float OCX { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "oCY")]
        public float OCY { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "oW")]
        public float OW { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "oH")]
        public float OH { get; set; }
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "TextureAtlases")]
    public class TextureAtlasSequenceXml
    {
        [System.Xml.Serialization.XmlElement(ElementName = "TextureAtlas")]
        public List<TextureAtlasXml> Atlases { get; set; }
    }

    [System.Xml.Serialization.XmlRoot(ElementName = "TextureAtlas")]
    public class TextureAtlasXml
    {
        [System.Xml.Serialization.XmlElement(ElementName = "sprite")]
        public List<SpriteMetadata> Sprites { get; set; }

        /// <summary>
        /// Resolved against the folder of the XML file rather than used as given.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "imagePath")]
        public string ImagePath { get; set; }

        /// <summary>
        /// In the image sequence, Width and Height divide sprite pixel coordinates into UVs, so
        /// they need to be non-zero.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "width")]
        public int Width { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "height")]
        public int Height { get; set; }
    }
}
