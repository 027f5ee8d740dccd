/*
 * Deserializes a root element whose repeated actionIcon children fill the ActionsIcons list, one
 * entry per element in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.LocationsEditor
{
    [XmlRoot(ElementName = "root")]
    public class LocationsEditorActionsIconsRoot
    {
        [XmlElement(ElementName = "actionIcon")]
        public List<LocationsEditorActionIconData> ActionsIcons { get; set; }
    }
}
