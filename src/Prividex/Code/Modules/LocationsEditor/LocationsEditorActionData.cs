/*
 * Maps an XML action element to a numeric id and a name, both read from its attributes by
 * XmlSerializer.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.LocationsEditor
{
    [XmlRoot(ElementName = "action")]
    public class LocationsEditorActionData
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }
}
