// The game server stand-in's buildings (see Server.cs): the params a building adds to the main data while the player is
// in it (data/buildings/<state>.xml), and the player's money (<user_info> of players/<login>.xml), which the economy
// screens' actions spend.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>The main data with the params of the building the player is in (its file's fv params win).</summary>
        private XElement WithBuildingParams(XElement main)
        {
            var path = Path.Combine(DataDir, "buildings", Path.GetFileName((string)main.Attribute("state") ?? "") + ".xml");
            var fv = main.Element("left_frame")?.Element("fv");
            if (!File.Exists(path) || fv == null) return main;
            foreach (var param in XDocument.Load(path).Root.Elements("param"))
            {
                fv.Elements("param").Where(p => (string)p.Element("name") == (string)param.Element("name")).Remove();
                fv.Add(param);
            }
            return main;
        }

        /// <summary>The player's money in that currency (user_money in copper, user_money_real in crystals, user_money_teeth).</summary>
        private decimal Money(string login, string currency = "user_money") =>
            decimal.Parse((string)LoadPlayer(login).Root.Element("user_info")?.Element(currency) ?? "0", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Takes the amount from the player's money; false, and nothing taken, when the player has less.</summary>
        private bool Pay(string login, decimal amount, string currency = "user_money")
        {
            var player = LoadPlayer(login);
            var money = Money(login, currency);
            if (amount > money) return false;
            player.Root.Element("user_info").SetElementValue(currency, (money - amount).ToString(System.Globalization.CultureInfo.InvariantCulture));
            player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
            return true;
        }

        private const string NotEnoughMoney = "You do not have enough money.";
    }
}
