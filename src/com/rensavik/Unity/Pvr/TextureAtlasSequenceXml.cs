/*
 * Root of the sequence XML: the TextureAtlas elements in playback order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace com.rensavik.Unity.Pvr {
    [XmlRoot(ElementName="TextureAtlases")]
    public class TextureAtlasSequenceXml { 
        [XmlElement(ElementName="TextureAtlas")] 
        public List<TextureAtlasXml> Atlases { get; set; }
    }
}
