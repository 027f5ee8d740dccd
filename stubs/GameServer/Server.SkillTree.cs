// The game server stand-in's skill tree changes (007's skill tree; the tree itself is Server.Skills.cs's): the SaveLnk
// of data/skills/<login>.xml learns a spell's next level, sets the spells chosen for battle and resets the points.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/spellxml.php?mode=save: item= the chosen spells' ids; reset=1 every learned level back into points, for the
        /// tree's reset cost in crystals (the chosen spells cleared); data=tree,spell,level the spell's next level, for its
        /// cost in points.
        /// </summary>
        [Script("xml/spellxml.php")]
        private bool SkillTreeSave(Call call)
        {
            if (call["mode"] != "save") return false;
            var file = Path.Combine(DataDir, "skills", call.Login + ".xml");
            var tree = XDocument.Load(file, LoadOptions.PreserveWhitespace);
            var root = tree.Root;
            var conts = root.Elements("tree").SelectMany(t => t.Descendants("cont")).ToList();
            var error = "0";
            if (call["item"] != null)
                root.Element("user").SetAttributeValue("selected_spells", call["item"]);
            else if (call["reset"] == "1")
            {
                if (!Pay(call.Login, (decimal)root.Attribute("resetcost"), "user_money_real"))
                    error = "You do not have enough crystals.";
                else
                {
                    root.SetAttributeValue("points", (int)root.Attribute("points")
                        + conts.Sum(c => c.Elements("level").Take((int)c.Attribute("cur_level")).Sum(l => (int)l.Attribute("cost"))));
                    conts.ForEach(c => c.SetAttributeValue("cur_level", 0));
                    root.Element("user").SetAttributeValue("selected_spells", "");
                }
            }
            else
            {
                var data = (call["data"] ?? "").Split(',');
                var cont = data.Length == 3 ? root.Elements("tree").FirstOrDefault(t => (string)t.Attribute("id") == data[0])?.Descendants("cont")
                    .FirstOrDefault(c => (string)c.Attribute("id") == data[1]) : null;
                var level = cont == null || data[2] != ((int)cont.Attribute("cur_level") + 1).ToString() ? null
                    : cont.Elements("level").ElementAtOrDefault((int)cont.Attribute("cur_level"));
                if (level == null)
                    error = "No such spell level.";
                else if ((int)root.Attribute("points") < (int)level.Attribute("cost"))
                    error = "Not enough skill points.";
                else
                {
                    cont.SetAttributeValue("cur_level", data[2]);
                    root.SetAttributeValue("points", (int)root.Attribute("points") - (int)level.Attribute("cost"));
                }
            }
            if (error == "0") tree.Save(file, SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", error)));
            return true;
        }
    }
}
