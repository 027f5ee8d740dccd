// The game server stand-in's marriage script (see Server.cs): the proposal, made with one of the player's rings (the
// items whose bpmodes name items_married, which srv/user/bpxml?mode=items_married lists); the proposals made are kept in
// data/marriage/<login>.xml.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>action.php?acode=married: the proposal of param[nick] and param[name], with the player's ring
        /// param[item_id] (used up) and the wish param[wish].</summary>
        [Script("action.php")]
        private bool Marry(Call call)
        {
            if (call["acode"] != "married") return false;
            var items = LoadItems(call.Login);
            var ring = AllItems(items).FirstOrDefault(i => (string)i.Attribute("id") == call["param[item_id]"]
                && ((string)i.Attribute("bpmodes") ?? "").Split(' ').Contains("items_married"));
            var (first, second) = (call["param[nick]"], call["param[name]"]);
            string error = null;
            foreach (var nick in new[] { first, second })
                if (error == null && !ReadAccounts().Any(a => a.login == nick))
                    error = "There is no player " + nick + ".";
            if (error == null && first == second)
                error = "A player cannot marry himself.";
            else if (error == null && ring == null)
                error = "You have no such ring.";
            if (error == null)
            {
                ring.Remove();
                items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                var path = Path.Combine(DataDir, "marriage", call.Login + ".xml");
                var proposals = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("proposals"));
                proposals.Root.Add(new XElement("proposal", new XAttribute("nick", first), new XAttribute("name", second), new XAttribute("wish", call["param[wish]"] ?? "")));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                proposals.Save(path);
            }
            AnswerXml(call.Context, new XElement("action", new XAttribute("error", error ?? "0"),
                error == null ? new XElement("text", $"The proposal of {first} and {second} is made.") : null));
            return true;
        }
    }
}
