// The game server stand-in's ZenbeRix scripts: the newbie pack purchase, the unread mail count, news, smiles and the
// sound files (ZenbeRix.Common, parts 005 and 063).
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>The newbie pack's buy URL: no purchase reaches this stand-in, so it answers unpaid.</summary>
        [Script("xml/newbie_pack.php")]
        private bool NewbiePack(Call call)
        {
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "Not paid: you have not enough crystals.")));
            return true;
        }
    }
}
