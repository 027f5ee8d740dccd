// The game server stand-in's clan scripts (see Server.cs): clan info, roster, statistics and list, and the clan
// actions of action.php (kick, leave, grade change, invite), from the clan files data/clans/<id>.xml.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string ClansDir => Path.Combine(DataDir, "clans");

        /// <summary>The clan file holding the player of that nick, or null.</summary>
        private XDocument ClanOf(string nick) => Directory.GetFiles(ClansDir, "*.xml")
            .Select(file => XDocument.Load(file))
            .FirstOrDefault(clan => clan.Root.Elements("user").Any(u => (string)u.Attribute("nick") == nick));

        private XDocument LoadClan(string id)
        {
            var file = Path.Combine(ClansDir, Path.GetFileName(id ?? "") + ".xml");
            return id != null && File.Exists(file) ? XDocument.Load(file) : null;
        }

        private void SaveClan(XDocument clan) => clan.Save(Path.Combine(ClansDir, (string)clan.Root.Attribute("id") + ".xml"));

        /// <summary>claninfo.php?id: the clan's name and description.</summary>
        [Script("claninfo.php")]
        private bool ClanInfo(Call call)
        {
            var clan = LoadClan(call["id"]);
            AnswerXml(call.Context, clan == null
                ? new XElement("clan", new XAttribute("error", "There is no such clan."))
                : new XElement("clan", clan.Root.Element("name"), clan.Root.Element("desc")));
            return true;
        }

        /// <summary>xml/clanxml.php: t=clans_list (every clan), t=usr_list (a clan's grades and members), t=clan_stat
        /// (the statistics of the player's own clan, the player's row marked my="1", and the total).</summary>
        [Script("xml/clanxml.php")]
        private bool ClanXml(Call call)
        {
            switch (call["t"])
            {
                case "clans_list":
                    AnswerXml(call.Context, new XElement("root", new XElement("clans", Directory.GetFiles(ClansDir, "*.xml").OrderBy(f => f)
                        .Select(file => XDocument.Load(file).Root)
                        .Select(clan => new XElement("clan", clan.Attributes("id"), clan.Attributes("race"), clan.Attributes("graphics"),
                            clan.Attributes("url"), new XAttribute("members_count", clan.Elements("user").Count()), clan.Attributes("max_count"),
                            clan.Element("name"), new XElement("owner", new XAttribute("level", Owner(clan).Attribute("level").Value), Owner(clan).Attribute("nick").Value))))));
                    return true;
                case "usr_list":
                    var clan = LoadClan(call["cln_id"])?.Root;
                    AnswerXml(call.Context, clan == null
                        ? new XElement("root", new XAttribute("error", "There is no such clan."))
                        : new XElement("root", new XElement("owner", new XAttribute("uid", clan.Attribute("owner").Value)), clan.Elements("grade"),
                            clan.Elements("user").Select(u => new XElement("user", u.Attributes().Where(a => a.Name != "battles" && a.Name != "wins")))));
                    return true;
                case "clan_stat":
                    var own = ClanOf(call.Login)?.Root;
                    if (own == null)
                    {
                        AnswerXml(call.Context, new XElement("root", new XAttribute("error", "You are not in a clan.")));
                        return true;
                    }
                    XElement Label(object value, bool numeric = false) => new XElement("label", new XAttribute("value", value), numeric ? new XAttribute("isNumeric", "1") : null);
                    var users = own.Elements("user").ToList();
                    AnswerXml(call.Context, new XElement("root",
                        new XElement("header", Label("Player"), Label("Level", true), Label("Battles", true), Label("Wins", true)),
                        new XElement("users", users.Select(u => new XElement("user", (string)u.Attribute("nick") == call.Login ? new XAttribute("my", "1") : null,
                            Label(u.Attribute("nick").Value), Label(u.Attribute("level").Value), Label(u.Attribute("battles").Value), Label(u.Attribute("wins").Value)))),
                        new XElement("total", Label("Total"), Label(""), Label(users.Sum(u => (int)u.Attribute("battles"))), Label(users.Sum(u => (int)u.Attribute("wins"))))));
                    return true;
            }
            return false;
        }

        private static XElement Owner(XElement clan) => clan.Elements("user").First(u => u.Attribute("id").Value == clan.Attribute("owner").Value);

        /// <summary>action.php, acode clndism (the head dismisses param[nick]), clnlea (the player leaves), clnchg (the
        /// head gives param[nick] the grade param[grade]) and clninv (the head invites param[nick]).</summary>
        [Script("action.php")]
        private bool ClanAction(Call call)
        {
            var acode = call["acode"];
            if (acode != "clndism" && acode != "clnlea" && acode != "clnchg" && acode != "clninv") return false;
            var clan = ClanOf(call.Login);
            var nick = call["param[nick]"];
            var member = clan?.Root.Elements("user").FirstOrDefault(u => (string)u.Attribute("nick") == nick);
            var isHead = clan != null && Owner(clan.Root).Attribute("nick").Value == call.Login;
            string error = null, text = null;
            if (clan == null)
                error = "You are not in a clan.";
            else if (acode == "clnlea")
            {
                if (isHead) error = "The head of the clan cannot leave it.";
                else Leave(clan, call.Login);
            }
            else if (!isHead)
                error = "Only the head of the clan can do this.";
            else if (acode == "clninv")
            {
                if (!ReadAccounts().Any(a => a.login == nick)) error = "There is no player " + nick + ".";
                else if (ClanOf(nick) != null) error = nick + " is in a clan already.";
                else
                {
                    clan.Root.Add(new XElement("invite", new XAttribute("nick", nick)));
                    SaveClan(clan);
                    text = nick + " is invited to the clan.";
                }
            }
            else if (member == null || nick == call.Login)
                error = "There is no such member.";
            else if (acode == "clndism")
                Leave(clan, nick);
            else if (!clan.Root.Elements("grade").Any(g => (string)g.Attribute("id") == call["param[grade]"]))
                error = "There is no such grade.";
            else
            {
                member.SetAttributeValue("grade", call["param[grade]"]);
                SaveClan(clan);
            }
            AnswerXml(call.Context, new XElement("action", new XAttribute("error", error ?? "0"), text == null ? null : new XElement("text", text)));
            return true;
        }

        /// <summary>Takes the player out of the clan, and the clan out of the player's data.</summary>
        private void Leave(XDocument clan, string nick)
        {
            clan.Root.Elements("user").First(u => (string)u.Attribute("nick") == nick).Remove();
            SaveClan(clan);
            if (!File.Exists(PlayerPath(nick))) return;
            var player = LoadPlayer(nick);
            var info = player.Root.Element("user_info");
            info?.SetElementValue("clanId", 0);
            info?.Elements("clan").Concat(info.Elements("clan_icon")).Remove();
            player.Save(PlayerPath(nick), SaveOptions.DisableFormatting);
        }
    }
}
