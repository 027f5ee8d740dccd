/*
 * Deserializes a root element whose repeated action children fill the Actions list, one entry per
 * element in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.LocationsEditor
{
    [XmlRoot(ElementName = "root")]
    public class LocationsEditorActionsRoot
    {
        [XmlElement(ElementName = "action")]
        public List<LocationsEditorActionData> Actions { get; set; }
    }
}
