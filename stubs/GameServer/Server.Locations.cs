// The game server stand-in's scripts for the locations map: the map's params in the game data, the object types of
// locations, the objects' actions, the quest waypoints, and the staff editor's scripts (types, actions, saving a map).
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// The map's params (left_frame/fv) for a player who has a place on it (data/locations/login.xml): the
        /// locations server's host and port, the account's id, the session's auth id, and the player's actor, race
        /// and gender.
        /// </summary>
        private XElement WithLocationsParams(string login, string sid, XElement main)
        {
            var path = Path.Combine(DataDir, "locations", login + ".xml");
            var fv = main.Element("left_frame")?.Element("fv");
            if (!File.Exists(path) || fv == null || sid == null) return main;
            var player = LocationsPlayer(login).Root;
            foreach (var (name, value) in new[]
                     {
                         ("host", "127.0.0.1"), ("port", LocationsPort.ToString()), ("user_id", ReadAccounts().First(a => a.login == login).uid),
                         ("auth_id", AuthId(sid).ToString()), ("ActorId", (string)player.Attribute("actor")),
                         ("race_id", (string)player.Attribute("race")), ("gender", (string)player.Attribute("gender"))
                     })
            {
                fv.Elements("param").Where(p => (string)p.Element("name") == name).Remove();
                fv.Add(new XElement("param", new XElement("name", name), new XElement("value", value)));
            }
            return main;
        }

        /// <summary>t=objecttype&amp;u=1,2: each location's title and the types of its objects (world.xml).</summary>
        [Script("xml/locationxml.php")]
        private bool LocationObjectTypes(Call call)
        {
            if (call["t"] != "objecttype") return false;
            var ids = (call["u"] ?? "").Split(',');
            AnswerXml(call.Context, new XElement("root", World().Root.Elements("location").Where(l => ids.Contains((string)l.Attribute("id")))));
            return true;
        }

        /// <summary>The player's quest waypoints (data/locations/login.xml).</summary>
        [Script("xml/questxml.php")]
        private bool QuestWaypoints(Call call)
        {
            if (call["t"] != "quest_waypoints") return false;
            AnswerXml(call.Context, new XElement("root", LocationsPlayer(call.Login).Root.Element("waypoints")));
            return true;
        }

        /// <summary>
        /// A map object's action (obj_type 7): world.xml's action for the object gives the game state the player goes
        /// to (the client is told to reload through the locations server); an object with none answers an error.
        /// </summary>
        [Script("action.php")]
        private bool LocationsObjectAction(Call call)
        {
            if (call["acode"] != null || call["obj_type"] != "7") return false;
            var action = World().Root.Elements("action").FirstOrDefault(a => (string)a.Attribute("object") == call["obj_id"]);
            if (action == null)
            {
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "Nothing happens.")));
                return true;
            }
            var player = LoadPlayer(call.Login);
            player.Root.Element("main").SetAttributeValue("state", (string)action.Attribute("state"));
            player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            ReloadLocationsClient(call.Login);
            return true;
        }

        /// <summary>The staff editor's lists: t=objecttype the types of the location's objects, t=actions the actions.</summary>
        [Script("mods/scripts/locobjectsxml.php", SignedIn = false)]
        private bool EditorObjectsXml(Call call)
        {
            var world = World().Root;
            var answer = call["t"] == "actions"
                ? new XElement("root", world.Elements("editor_action"))
                : new XElement("root", world.Elements("location").Where(l => (string)l.Attribute("id") == call["u"]).Elements("objects").Elements("type"));
            foreach (var action in answer.Elements("editor_action")) action.Name = "action";
            AnswerXml(call.Context, answer);
            return true;
        }

        /// <summary>The staff editor's upload of a location's packed .map (the raw body), kept as the file the map loads.</summary>
        [Script("locsave.php", SignedIn = false)]
        private bool SaveLocationMap(Call call)
        {
            using var body = new MemoryStream();
            call.Context.Request.InputStream.CopyTo(body);
            if (!int.TryParse(call["t"], out var id) || body.Length == 0)
            {
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "Nothing to save.")));
                return true;
            }
            File.WriteAllBytes(Path.Combine(DataDir, "www", "files", "locations", $"{id:D8}.map"), body.ToArray());
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }
    }
}
