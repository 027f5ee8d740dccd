// The game server stand-in's world map script (see Server.cs): map.php?xml, the map's parameters from
// data/worldmap/map.xml; the levels, locations, their objects and portals are plain files under www/map/.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        [Script("map.php")]
        private bool WorldMap(Call call)
        {
            // "?xml" is a name without a value, which the listener's query leaves unnamed.
            if (!call.Context.Request.Url.Query.TrimStart('?').Split('&').Contains("xml")) return false;
            AnswerXml(call.Context, XDocument.Load(Path.Combine(DataDir, "worldmap", "map.xml")).Root);
            return true;
        }
    }
}
