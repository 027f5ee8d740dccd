// The game server stand-in's script behind the chat popups' buttons (part 004's HTML and lottery popups, see Server.cs):
// the lottery's roll takes its cost in crystals from the player's data and answers the next round
// (data/popups/lottery.xml); a popup's reward adds coins.
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private const decimal RollCost = 5;

        /// <summary>
        /// xml/popups.php?mode=roll: the lottery's next round for its cost in crystals (an error without them);
        /// mode=reward&amp;coins=: the popup's reward, added to the player's coins.
        /// </summary>
        [Script("xml/popups.php")]
        private bool Popups(Call call)
        {
            var player = LoadPlayer(call.Login);
            var info = player.Root.Element("user_info");
            if (call["mode"] == "roll")
            {
                var crystals = decimal.Parse((string)info.Element("user_money_real") ?? "0", CultureInfo.InvariantCulture);
                if (crystals < RollCost)
                {
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "You have not enough crystals.")));
                    return true;
                }
                info.SetElementValue("user_money_real", (crystals - RollCost).ToString(CultureInfo.InvariantCulture));
                player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
                AnswerXml(call.Context, XDocument.Load(Path.Combine(DataDir, "popups", "lottery.xml")).Root);
                return true;
            }
            if (call["mode"] != "reward") return false;
            info.SetElementValue("user_money", int.Parse((string)info.Element("user_money") ?? "0") + int.Parse(call["coins"] ?? "0"));
            player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }
    }
}
