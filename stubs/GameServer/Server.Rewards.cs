// The game server stand-in's medals (007's Rewards): the medals' frame (game.php?flName=medals) and the medals shop
// (srv/user/awards) from data/medals, the player's medals from data/medals/<login>.xml, which a purchase writes.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string MedalsPath(string name) => Path.Combine(DataDir, "medals", name);

        /// <summary>game.php?mode=xml&amp;flName=medals: the medals' links.</summary>
        [Script("game.php")]
        private bool MedalsFrame(Call call)
        {
            if (call["flName"] != "medals") return false;
            AnswerXml(call.Context, XDocument.Load(MedalsPath("game.xml")).Root);
            return true;
        }

        /// <summary>
        /// srv/user/awards: the permanent medals with the player's money, level, the hours and tabs (submode=buy_awards: those
        /// bought by the hour; uid= another player's, mode=achieve the hourly ones they hold); mode=buy&amp;id={id} buys one, by the
        /// hour with award_time={hours}, with its item with art_buy: the price comes off the crystals or the items, else the
        /// server's error.
        /// </summary>
        [Script("srv/user/awards")]
        private bool Awards(Call call)
        {
            var shop = XDocument.Load(MedalsPath("awards.xml")).Root;
            var login = call["uid"] == null ? call.Login : ReadAccounts().First(a => a.uid.ToString() == call["uid"]).login;
            var stateFile = MedalsPath(login + ".xml");
            var state = File.Exists(stateFile) ? XDocument.Load(stateFile) : new XDocument(new XElement("medals"));
            XElement Mine(string id) => state.Root.Elements("medal").FirstOrDefault(m => (string)m.Attribute("id") == id);
            if (call["mode"] == "buy")
            {
                string Braced(string field) => call[field]?.Trim('{', '}');
                var id = Braced("id");
                var hours = Braced("award_time");
                var item = shop.Element(hours == null ? "permanent" : "temporary").Elements("item").First(i => (string)i.Attribute("id") == id);
                var art = call["art_buy"] != null;
                var crystalsBefore = Money(call.Login, "user_money_real");
                decimal price = art ? (int)item.Element("art_id_data").Attribute(hours == null ? "art_price" : "art_price_org")
                    : (decimal)item.Attribute(hours == null ? "price" : "price_org");
                if (hours != null)
                {
                    var discount = (decimal)shop.Element("time_limits").Elements("time").First(t => (string)t.Attribute("time_limit") == hours).Attribute("limit_discount");
                    price = Math.Ceiling((100 - discount) * 0.01m * price * int.Parse(hours) / 3);
                }
                if (!Pay(call.Login, price, art ? "art_coin_count" : "user_money_real"))
                {
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", art ? "You do not have enough medal coins." : "You do not have enough crystals.")));
                    return true;
                }
                var medal = Mine(id) ?? new XElement("medal", new XAttribute("id", id));
                if (medal.Parent == null) state.Root.Add(medal);
                if (hours == null) medal.SetAttributeValue("passed", 1);
                else medal.SetAttributeValue("award_time", ((int?)medal.Attribute("award_time") ?? 0) + int.Parse(hours) * 3600);
                state.Save(stateFile);
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("money_real", crystalsBefore)));
                return true;
            }
            var info = LoadPlayer(login).Root.Element("user_info");
            var hourly = call["submode"] == "buy_awards" || call["mode"] == "achieve";
            var items = shop.Element(hourly ? "temporary" : "permanent").Elements("item").Select(i => new XElement(i)).ToList();
            foreach (var item in items)
            {
                item.SetAttributeValue("passed", (string)Mine((string)item.Attribute("id"))?.Attribute("passed") ?? "0");
                item.SetAttributeValue("award_time", (string)Mine((string)item.Attribute("id"))?.Attribute("award_time") ?? "0");
            }
            if (call["mode"] == "achieve") items.RemoveAll(i => (string)i.Attribute("award_time") == "0");
            AnswerXml(call.Context, new XElement("root", new XElement("money", new XAttribute("real", (string)info?.Element("user_money_real") ?? "0")),
                new XElement("user", new XAttribute("level", (string)info?.Element("level") ?? "1")), shop.Element("time_limits"), shop.Element("tabs"), items));
            return true;
        }
    }
}
