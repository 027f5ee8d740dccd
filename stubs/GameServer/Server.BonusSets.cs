// The game server stand-in's bonus sets (see Server.cs): the sets, their levels and sub-sets from
// data/bonussets/sets.xml; the player's clan (usr_cln_id) is the clanId of the player's data.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>xml/bnssetxml.php: mode=list the sets in brief; mode=get&amp;id= that set's levels.</summary>
        [Script("xml/bnssetxml.php")]
        private bool BonusSets(Call call)
        {
            var sets = XDocument.Load(Path.Combine(DataDir, "bonussets", "sets.xml")).Root.Elements("bns_set").ToList();
            var clan = new XAttribute("usr_cln_id", (string)LoadPlayer(call.Login).Root.Element("user_info")?.Element("clanId") ?? "0");
            switch (call["mode"])
            {
                case "list":
                    AnswerXml(call.Context, new XElement("root", clan, sets.Select(set => new XElement("bns_set", set.Attributes(), set.Element("title")))));
                    return true;
                case "get":
                    var found = sets.FirstOrDefault(set => (string)set.Attribute("id") == call["id"]);
                    AnswerXml(call.Context, found == null ? new XElement("root", new XAttribute("error", "There is no such set."))
                        : new XElement("root", clan, found.Elements("level")));
                    return true;
            }
            return false;
        }
    }
}
