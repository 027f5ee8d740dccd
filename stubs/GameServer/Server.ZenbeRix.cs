// The game server stand-in's ZenbeRix scripts (parts 005 and 063): the unread mail count, the news, the smiles, the
// music themes and the newbie pack purchase, from the files under data/zenberix; the sound tracks are files under
// data/www/files/sound.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string ZenbeRixPath(string name) => Path.Combine(DataDir, "zenberix", name);

        /// <summary>The player's unread mail count (data/zenberix/&lt;login&gt;.xml, none without the file).</summary>
        [Script("srv/mail/unread")]
        private bool UnreadMails(Call call)
        {
            var file = ZenbeRixPath(call.Login + ".xml");
            var count = File.Exists(file) ? (string)XDocument.Load(file).Root.Attribute("unread_mails") ?? "0" : "0";
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("value", count)));
            return true;
        }

        [Script("xml/other_menus.php")]
        private bool News(Call call)
        {
            AnswerXml(call.Context, XDocument.Load(ZenbeRixPath("news.xml")).Root);
            return true;
        }

        [Script("xml/smiles.php")]
        private bool Smiles(Call call)
        {
            AnswerXml(call.Context, XDocument.Load(ZenbeRixPath("smiles.xml")).Root);
            return true;
        }

        /// <summary>mode=index: each location's themes; mode=theme&amp;id=: that theme's tracks.</summary>
        [Script("xml/sound_themes.php")]
        private bool SoundThemes(Call call)
        {
            var themes = XDocument.Load(ZenbeRixPath("sound_themes.xml")).Root.Elements("root").ToList();
            var answer = call["mode"] == "index" ? themes.First(t => (string)t.Attribute("type") == "index")
                : themes.FirstOrDefault(t => (string)t.Attribute("type") == "theme" && (string)t.Attribute("id") == call["id"]);
            AnswerXml(call.Context, answer ?? new XElement("root", new XAttribute("error", "No such theme.")));
            return true;
        }

        /// <summary>The newbie pack's buy URL: no purchase reaches this stand-in, so it answers unpaid.</summary>
        [Script("xml/newbie_pack.php")]
        private bool NewbiePack(Call call)
        {
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "Not paid: you have not enough crystals.")));
            return true;
        }
    }
}
