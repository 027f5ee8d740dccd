/*
 * Wraps the profs element so that each repeated prof child deserializes into one ProfessionData in
 * ProfsList.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "profs")]
    public class Profs {
        [XmlElement(ElementName = "prof")]
        public List<ProfessionData> ProfsList {
            get;
            set;
        }
    }
}
