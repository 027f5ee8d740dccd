/*
 * Maps the id, label and url attributes of an XML actionIcon element onto properties, so
 * XmlSerializer can read icon entries into objects.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.LocationsEditor
{
    [XmlRoot(ElementName = "actionIcon")]
    public class LocationsEditorActionIconData
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "label")]
        public string Label { get; set; }

        [XmlAttribute(AttributeName = "url")]
        public string Url { get; set; }
    }
}
