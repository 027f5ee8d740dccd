// The game server stand-in's scripts behind the chat's links (see Server.cs): the top frame's data as game.php gives
// it (ItemsInfoLnk, the items' info script), a player's item by its id (xml/itemxml.php), and the invitations the
// chat's action links accept (action.php's pechatact, clnact), each kept in chat/accepted.txt.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>game.php?mode=xml&amp;flName=top: the same top data as game_unity.php's.</summary>
        [Script("game.php")]
        private bool GamePhpTop(Call call)
        {
            if (call["flName"] != "top") return false;
            AnswerXml(call.Context, Top(call.Login));
            return true;
        }

        /// <summary>xml/itemxml.php?item=&amp;uid=: the item of that id among the items of the account of that uid.</summary>
        [Script("xml/itemxml.php")]
        private bool PlayersItem(Call call)
        {
            var owner = ReadAccounts().FirstOrDefault(account => account.uid == call["uid"]).login;
            var item = owner == null ? null : AllItems(LoadItems(owner)).FirstOrDefault(i => (string)i.Attribute("id") == call["item"]);
            AnswerItems(call, new XElement("root", new XAttribute("error", item == null ? "There is no such item." : "0"), item));
            return true;
        }

        /// <summary>action.php?acode=pechatact|clnact: an invitation accepted from the chat (a seal's, a clan's).</summary>
        [Script("action.php")]
        private bool AcceptInvitation(Call call)
        {
            if (call["acode"] != "pechatact" && call["acode"] != "clnact") return false;
            File.AppendAllText(ChatPath("accepted.txt"), $"{call.Login} {call["acode"]} {call["id"]}\n");
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }
    }
}
