// The game server stand-in's skills script (part 004's skills window, see Server.cs): the account's skill tree from
// data/skills/<login>.xml.
using System.IO;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>xml/spellxml.php: the account's skill tree (an error without one).</summary>
        [Script("xml/spellxml.php")]
        private bool SkillTree(Call call)
        {
            if (call["mode"] == "save") return false; // the changes (Server.SkillTree.cs)
            var file = Path.Combine(DataDir, "skills", call.Login + ".xml");
            AnswerXml(call.Context, File.Exists(file) ? XDocument.Load(file).Root : new XElement("root", new XAttribute("error", "No skill tree.")));
            return true;
        }
    }
}
