// The game server stand-in's marriage scripts (see Server.cs): the player's rings and the proposal, from the files
// data/marriage/<login>.xml.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string RingsPath(string login) => Path.Combine(DataDir, "marriage", login + ".xml");

        private XDocument LoadRings(string login) => File.Exists(RingsPath(login)) ? XDocument.Load(RingsPath(login)) : new XDocument(new XElement("root"));

        /// <summary>srv/user/bpxml?mode=items_married: the rings the player may propose with.</summary>
        [Script("srv/user/bpxml")]
        private bool MarriageRings(Call call)
        {
            if (call["mode"] != "items_married") return false;
            AnswerXml(call.Context, new XElement("root", LoadRings(call.Login).Root.Elements("item")));
            return true;
        }

        /// <summary>action.php?acode=married: a proposal to param[name] with the ring param[item_id] and the wish param[wish].</summary>
        [Script("action.php")]
        private bool Marry(Call call)
        {
            if (call["acode"] != "married") return false;
            var rings = LoadRings(call.Login);
            var ring = rings.Root.Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == call["param[item_id]"]);
            var partner = call["param[name]"];
            string error = null;
            if (!ReadAccounts().Any(a => a.login == partner) || partner == call.Login)
                error = "There is no player " + partner + " to propose to.";
            else if (ring == null)
                error = "You have no such ring.";
            else
            {
                ring.Remove();
                rings.Root.Add(new XElement("proposal", new XAttribute("to", partner), new XAttribute("wish", call["param[wish]"] ?? "")));
                rings.Save(RingsPath(call.Login));
            }
            AnswerXml(call.Context, new XElement("action", new XAttribute("error", error ?? "0"),
                error == null ? new XElement("text", "Your proposal has been sent to " + partner + ".") : null));
            return true;
        }
    }
}
