// The game server stand-in's scripts of the current player and the HUD (see Server.cs): the player data, answered
// from the <user_info> of the account's players/<login>.xml.
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>xml/persxml.php?mode=user_info: the signed-in player's data; a new account's name is its login.</summary>
        [Script("xml/persxml.php")]
        private bool PlayerData(Call call)
        {
            if (call["mode"] != "user_info") return false;
            var info = new XElement(LoadPlayer(call.Login).Root.Element("user_info") ?? new XElement("user_info"));
            if (info.Element("name") == null) info.Add(new XElement("name", call.Login));
            if (info.Element("user_id") == null) info.Add(new XElement("user_id", ReadAccounts().First(a => a.login == call.Login).uid));
            AnswerXml(call.Context, new XElement("root", info));
            return true;
        }
    }
}
