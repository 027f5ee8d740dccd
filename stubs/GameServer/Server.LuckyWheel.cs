// The game server stand-in's lucky wheel (see Server.cs): the wheel from data/luckywheel/wheel.xml; a roll takes the
// button's price from the player's money, stops on the sectors in turn (the account's count of rolls is kept in
// data/luckywheel/<login>.xml) and gives the sector's prize: money to the player's money, an item to the backpack.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>The player's money field for a button's or sector's money type (1 coins, 2 crystals, 3 teeth; else articules).</summary>
        private static string Currency(string moneyType) => moneyType switch
        {
            "1" => "user_money", "2" => "user_money_real", "3" => "user_money_teeth", _ => "art_coin_count"
        };

        /// <summary>
        /// xml/lucky_wheels_xml.php?v=3: mode=data the wheel; mode=roll&amp;buttontype= a roll with the button of that type
        /// (the error when the player cannot pay): the sector it stops on and the prize.
        /// </summary>
        [Script("xml/lucky_wheels_xml.php")]
        private bool LuckyWheel(Call call)
        {
            var wheel = XDocument.Load(Path.Combine(DataDir, "luckywheel", "wheel.xml")).Root;
            if (call["mode"] == "data")
            {
                AnswerXml(call.Context, wheel);
                return true;
            }
            if (call["mode"] != "roll") return false;
            var button = wheel.Element("buttons").Elements("button").FirstOrDefault(b => (string)b.Attribute("button_type") == call["buttontype"]);
            if (button == null || !Pay(call.Login, (decimal)button.Attribute("price"), Currency((string)button.Attribute("button_money_type"))))
            {
                AnswerError(call, NotEnoughMoney);
                return true;
            }
            var path = Path.Combine(DataDir, "luckywheel", call.Login + ".xml");
            var rolls = File.Exists(path) ? (int)XDocument.Load(path).Root.Attribute("rolls") : 0;
            new XDocument(new XElement("luckywheel", new XAttribute("rolls", rolls + 1))).Save(path);
            var sectors = wheel.Element("sectors").Elements("sector").ToList();
            var sector = sectors[rolls % sectors.Count];
            var item = sector.Element("art")?.Element("item");
            XElement prize;
            if ((long?)item?.Attribute("art_id") > 0)
            {
                var items = LoadItems(call.Login);
                Give(items, item, 1);
                items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                prize = new XElement("art", item);
            }
            else
            {
                var currency = Currency((string)sector.Attribute("money_type"));
                var count = decimal.Parse((string)sector.Attribute("prize_count"), System.Globalization.CultureInfo.InvariantCulture);
                Pay(call.Login, -count, currency); // the prize: the player's money grows by it
                prize = new XElement("money", new XElement(currency == "user_money" ? "money" : currency.Substring(5), new XAttribute("count", count)));
            }
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XElement("result", new XAttribute("mult", "1"),
                new XElement("sector", new XAttribute("res", (string)sector.Attribute("id"))), new XElement("prize", prize))));
            return true;
        }
    }
}
