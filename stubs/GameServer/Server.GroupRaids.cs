// The game server stand-in's group raid script (see Server.cs): xml/groups.php, from data/groupraids/groups.xml (the
// raid's rule and the groups gathering for it). Each action answers error="0" and writes the change to the file, or
// answers the error the window shows.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string RaidsPath => Path.Combine(DataDir, "groupraids", "groups.xml");

        /// <summary>
        /// xml/groups.php by mode: rules_list (the rule), group_list (the groups), create (a group led by the player;
        /// invisible makes it closed), add_user (gr_id: the player joins), prepair (the leader starts the ready check,
        /// or queues while every map is busy), ready, prepair_cancel, start (the leader takes the group to a map),
        /// destroy (the player leaves; the leader's leaving ends the group) and kick_user (kick_uid: the leader's).
        /// </summary>
        [Script("xml/groups.php")]
        private bool Groups(Call call)
        {
            var raids = XDocument.Load(RaidsPath);
            var groups = raids.Root.Element("groups");
            var uid = ReadAccounts().First(a => a.login == call.Login).uid;
            var own = groups.Elements("group").FirstOrDefault(g => g.Elements("user").Any(u => (string)u.Attribute("id") == uid));
            var led = own != null && (string)own.Attribute("creator") == uid ? own : null;
            string error = null;
            switch (call["mode"])
            {
                case "rules_list":
                    AnswerXml(call.Context, raids.Root.Element("rule"));
                    return true;
                case "group_list":
                    AnswerXml(call.Context, groups);
                    return true;
                case "create" when own != null:
                case "add_user" when own != null:
                    error = "You are in a group already.";
                    break;
                case "create":
                    var id = groups.Elements("group").Select(g => (int)g.Attribute("id")).DefaultIfEmpty().Max() + 1;
                    groups.Add(new XElement("group", new XAttribute("id", id), new XAttribute("state_id", "0"), new XAttribute("state", "Gathering"),
                        new XAttribute("expire", "0"), new XAttribute("creator", uid), new XAttribute("invisible", call.Context.Request.Url.Query.Contains("invisible") ? "1" : "0"),
                        new XElement("title", call.Login + "'s group"), User(uid, call.Login)));
                    break;
                case "add_user":
                    var group = groups.Elements("group").FirstOrDefault(g => (string)g.Attribute("id") == call["gr_id"]);
                    if (group == null || (string)group.Attribute("state_id") != "0") error = "The group does not take players now.";
                    else group.Add(User(uid, call.Login));
                    break;
                case "destroy" when own == null:
                case "ready" when own == null:
                    error = "You are not in a group.";
                    break;
                case "destroy":
                    if (led != null) own.Remove();
                    else own.Elements("user").First(u => (string)u.Attribute("id") == uid).Remove();
                    break;
                case "ready":
                    own.Elements("user").First(u => (string)u.Attribute("id") == uid).SetAttributeValue("ready", "1");
                    break;
                case "prepair" when led == null:
                case "prepair_cancel" when led == null:
                case "start" when led == null:
                case "kick_user" when led == null:
                    error = "Only the group's leader may do that.";
                    break;
                case "prepair":
                    var queued = (string)groups.Attribute("busy_maps") == (string)groups.Attribute("count_maps");
                    State(led, queued ? "1" : "2", queued ? "In the queue" : "Ready check");
                    foreach (var user in led.Elements("user")) user.SetAttributeValue("ready", user.Attribute("id").Value == uid ? "1" : "0");
                    break;
                case "prepair_cancel":
                    State(led, "0", "Gathering");
                    break;
                case "start" when led.Elements("user").Any(u => (string)u.Attribute("ready") != "1"):
                    error = "Not every member is ready.";
                    break;
                case "start":
                    State(led, "3", "On the raid");
                    groups.SetAttributeValue("busy_maps", (int)groups.Attribute("busy_maps") + 1);
                    break;
                case "kick_user":
                    var kicked = led.Elements("user").FirstOrDefault(u => (string)u.Attribute("id") == call["kick_uid"] && u.Attribute("id").Value != uid);
                    if (kicked == null) error = "There is no such member.";
                    else kicked.Remove();
                    break;
                default:
                    return false;
            }
            if (error == null) raids.Save(RaidsPath);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", error ?? "0")));
            return true;
        }

        private XElement User(string uid, string login) => new XElement("user", new XAttribute("id", uid), new XAttribute("online", "1"),
            new XAttribute("ready", "0"), new XAttribute("level", (string)LoadPlayer(login).Root.Element("user_info")?.Element("level") ?? "1"), new XElement("nick", login));

        private static void State(XElement group, string id, string text)
        {
            group.SetAttributeValue("state_id", id);
            group.SetAttributeValue("state", text);
        }
    }
}
