/*
 * Holds a location's parsed XML entries, split into bot, NPC, portal and building lists.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Prividex.Code.Modules.UI.WorldMap {
    internal class WorldMapLocationObjectsData {
        internal List<XElement> BotDatas;

        internal List<XElement> NpcDatas;

        internal List<XElement> PortalDatas;

        internal List<XElement> BuildingDatas;
    }
}
