// The game server stand-in's chat scripts (see Server.cs): the chat's settings, the players lists with each account's
// friends and ignore lists, the clans and ranks, the players' action list, the friend/ignore actions, the drilling
// invite and the bug report post, answered from the files under data/chat.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string ChatPath(string file) => Path.Combine(DataDir, "chat", file);

        /// <summary>game.php?mode=xml&amp;flName=chat: the chat's settings and its scripts' addresses.</summary>
        [Script("game.php")]
        private bool ChatSettings(Call call)
        {
            if (call["flName"] != "chat") return false;
            AnswerXml(call.Context, XDocument.Load(ChatPath("chat.xml")).Root);
            return true;
        }

        /// <summary>xml/chatinfo.php: the clans' and the races' ranks' names.</summary>
        [Script("xml/chatinfo.php")]
        private bool ChatInfo(Call call)
        {
            AnswerXml(call.Context, XDocument.Load(ChatPath("chatinfo.xml")).Root);
            return true;
        }

        /// <summary>xml/chatacts.php: the actions the players' context menu offers.</summary>
        [Script("xml/chatacts.php")]
        private bool ChatActions(Call call)
        {
            AnswerXml(call.Context, XDocument.Load(ChatPath("actions.xml")).Root);
            return true;
        }

        /// <summary>xml/chatlist.php: the location's players (everyone in users.xml) and the account's lists.</summary>
        [Script("xml/chatlist.php")]
        private bool PlayersLists(Call call)
        {
            var everyone = XDocument.Load(ChatPath("users.xml")).Root.Elements("user").ToList();
            var lists = LoadLists(call.Login);
            var root = new XElement("root",
                new XElement("common_list", everyone),
                new XElement("friends_list", Users(everyone, lists.Root.Element("friends"))),
                new XElement("ignore_list", Users(everyone, lists.Root.Element("ignore"))));
            foreach (var empty in new[] { "clan_list", "dealers_list", "advisors_list", "moders_list" }) root.Add(new XElement(empty));
            AnswerXml(call.Context, root);
            return true;
        }

        [Script("srv/user/add_friend")]
        private bool AddFriend(Call call) => ChangeList(call, "friends", true, "{0} is now your friend.");

        [Script("srv/user/del_friend")]
        private bool DeleteFriend(Call call) => ChangeList(call, "friends", false, "{0} is no longer your friend.");

        [Script("srv/user/add_ignore")]
        private bool AddIgnore(Call call) => ChangeList(call, "ignore", true, "{0} is ignored.");

        [Script("srv/user/del_ignore")]
        private bool DeleteIgnore(Call call) => ChangeList(call, "ignore", false, "{0} is no longer ignored.");

        /// <summary>action.php?acode=incr_inv: invites a player to a drilling deal.</summary>
        [Script("action.php")]
        private bool DrillingInvite(Call call)
        {
            if (call["acode"] != "incr_inv") return false;
            var known = XDocument.Load(ChatPath("users.xml")).Root.Elements("user").Any(u => (string)u.Element("nick") == call["nick"]);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"),
                new XElement("text", known ? $"{call["nick"]} is invited to a drilling deal." : $"There is no player {call["nick"]}.")));
            return true;
        }

        /// <summary>bugreport.php: a bug report (subject, message and attachments), kept in bugreports.txt.</summary>
        [Script("bugreport.php")]
        private bool BugReport(Call call)
        {
            File.AppendAllText(Path.Combine(DataDir, "bugreports.txt"), $"{call.Login}: {call["subject"]}\n{call["message"]}\n");
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }

        /// <summary>A list's users, in users.xml's form, from the nicks it holds.</summary>
        private static XElement[] Users(System.Collections.Generic.List<XElement> everyone, XElement list)
            => list.Elements("nick").Select(n => everyone.FirstOrDefault(u => (string)u.Element("nick") == n.Value)).Where(u => u != null).ToArray();

        /// <summary>chat/lists/&lt;login&gt;.xml: the account's friends and ignore lists (empty when there is none).</summary>
        private XDocument LoadLists(string login)
        {
            var path = ChatPath(Path.Combine("lists", login + ".xml"));
            return File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("lists", new XElement("friends"), new XElement("ignore")));
        }

        /// <summary>Adds a known player's nick to the list or takes it out; the answer's error is the text the chat shows.</summary>
        private bool ChangeList(Call call, string list, bool add, string done)
        {
            var nick = call["nick"] ?? "";
            var lists = LoadLists(call.Login);
            var entries = lists.Root.Element(list);
            var present = entries.Elements("nick").FirstOrDefault(n => n.Value == nick);
            string text;
            if (!XDocument.Load(ChatPath("users.xml")).Root.Elements("user").Any(u => (string)u.Element("nick") == nick))
                text = $"There is no player {nick}.";
            else if (add == (present != null))
                text = add ? $"{nick} is already on the list." : $"{nick} is not on the list.";
            else
            {
                if (add) entries.Add(new XElement("nick", nick)); else present.Remove();
                Directory.CreateDirectory(ChatPath("lists"));
                lists.Save(ChatPath(Path.Combine("lists", call.Login + ".xml")));
                text = string.Format(done, nick);
            }
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", text)));
            return true;
        }
    }
}
