// The game server stand-in's chat line (see Server.cs): the chat's poll and send script, ChatProcUrl in chat.xml,
// answered from the messages kept in data/chat/messages.xml, and an account's own messages (the private line, its ids
// apart: msgPrvID, last_prv_id), which the stand-in keeps in memory: the battle server's word that a battle has ended.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/chatproc.php: the messages after msgID, and the status (last message id, the cooldown); a textMsg is
        /// kept as the player's message on the channel wChannel names (1 common, 2 trade, 4 clan, 8 private, 16 race); the
        /// account's own messages after msgPrvID.
        /// </summary>
        [Script("xml/chatproc.php")]
        private bool ChatLine(Call call)
        {
            var document = XDocument.Load(ChatPath("messages.xml"));
            var messages = document.Root.Elements("message").ToList();
            var lastId = messages.Select(m => (int)m.Attribute("id")).DefaultIfEmpty(0).Max();
            var text = call["textMsg"];
            var sent = !string.IsNullOrEmpty(text);
            if (sent)
            {
                var channel = call["wChannel"] switch { "2" => "T", "4" => "C", "8" => "P", "16" => "R", _ => "L" };
                document.Root.Add(new XElement("message", new XAttribute("id", ++lastId), new XAttribute("type", 0),
                    new XAttribute("channel", channel), new XAttribute("time", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()),
                    new XAttribute("to_me", 0), new XAttribute("from_me", 0),
                    new XElement("from", new XAttribute("id", 0), new XAttribute("nick", call.Login), new XAttribute("race_id", 1),
                        new XAttribute("rank", 0), new XAttribute("cln", 0), new XAttribute("avatar", ""), new XAttribute("short_action_list", "")),
                    new XElement("to"), new XElement("text", System.Net.WebUtility.HtmlEncode(text))));
                document.Save(ChatPath("messages.xml"));
            }
            int.TryParse(call["msgID"], out var seen);
            int.TryParse(call["msgPrvID"], out var seenOwn);
            List<XElement> own;
            lock (ownMessages) own = ownMessages.TryGetValue(call.Login, out var list) ? list.ToList() : new List<XElement>();
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"),
                new XElement("mesages", document.Root.Elements("message").Where(m => (int)m.Attribute("id") > seen),
                    own.Where(m => (int)m.Attribute("id") > seenOwn)),
                new XElement("status", new XAttribute("last_grp_id", lastId), new XAttribute("last_prv_id", own.Count), new XAttribute("loc_id", 0),
                    new XAttribute("reload_in", 5), new XAttribute("message_sent", sent ? 1 : 0), new XAttribute("timer", sent ? 10 : 0),
                    new XAttribute("RaceChat", 0))));
            return true;
        }

        private readonly Dictionary<string, List<XElement>> ownMessages = new Dictionary<string, List<XElement>>();

        /// <summary>A system message to the account alone, on its private line: a chat command its client reads.</summary>
        private void Tell(string login, string text)
        {
            lock (ownMessages)
            {
                if (!ownMessages.TryGetValue(login, out var own)) ownMessages[login] = own = new List<XElement>();
                own.Add(new XElement("message", new XAttribute("id", own.Count + 1), new XAttribute("type", 3), new XAttribute("channel", "S"),
                    new XAttribute("time", System.DateTimeOffset.UtcNow.ToUnixTimeSeconds()), new XAttribute("to_me", 1), new XAttribute("from_me", 0),
                    new XElement("to"), new XElement("text", text)));
            }
        }
    }
}
