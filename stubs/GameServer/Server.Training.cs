// The game server stand-in's training script (see Server.cs): the end of the training (state CombatTryObject).
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>xml/tryxml.php, POST training=end: the training is over, the player is back on the main square.</summary>
        [Script("xml/tryxml.php")]
        private bool Training(Call call)
        {
            if (call["training"] != "end") return false;
            var player = LoadPlayer(call.Login);
            player.Root.Element("main").SetAttributeValue("state", "MainObject");
            player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("try", new XAttribute("error", "0")));
            return true;
        }
    }
}
