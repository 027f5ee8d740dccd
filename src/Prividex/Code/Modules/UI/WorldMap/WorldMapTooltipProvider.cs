/*
 * Contracts that supply the base URL for hint images and handle a chosen portal entry.
 */
using System.Xml.Linq;

namespace Prividex.Code.Modules.UI.WorldMap {
    public interface IWorldMapPathsProvider {
        string LocationIconHintImagesUrl { get; }
    }

    public interface IWorldmapPortalTriggerHandler {
        void HandlePortalTriggerHandler(XElement portalData);
    }
}
