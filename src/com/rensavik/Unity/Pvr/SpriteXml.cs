/*
 * Describes one frame in an atlas, read from a sprite element's attributes.
 */
using System.Xml.Serialization;

namespace com.rensavik.Unity.Pvr {
    [XmlRoot(ElementName="sprite")]
    public class SpriteXml { 
        [XmlAttribute(AttributeName="n")]
        public string Name { get; set; }
        /// <summary>
        /// X, Y, W and H are the frame's rectangle in atlas pixels, used for the uvRect and the
        /// Sprite rectangle.
        /// </summary>
        [XmlAttribute(AttributeName="x")]
        public int X { get; set; }
        [XmlAttribute(AttributeName="y")]
        public int Y { get; set; }
        [XmlAttribute(AttributeName="w")]
        public int W { get; set; }
        [XmlAttribute(AttributeName="h")]
        public int H { get; set; }
        [XmlAttribute(AttributeName="oX")]
        public int OX { get; set; }
        [XmlAttribute(AttributeName="oY")]
        public int OY { get; set; }
        /// <summary>
        /// OCX and OCY are offsets applied to the frame: as a local position by PvrImageSequence
        /// and as a pivot shift by PvrSpriteSequence.
        /// </summary>
        [XmlAttribute(AttributeName="oCX")]
        public float OCX { get; set; }
        [XmlAttribute(AttributeName="oCY")]
        public float OCY { get; set; }
        [XmlAttribute(AttributeName="oW")]
        public float OW { get; set; }
        [XmlAttribute(AttributeName="oH")]
        public float OH { get; set; }
    }
}
