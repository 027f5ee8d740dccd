// The game server stand-in's junkman (see Server.cs): his price for the items the player offers, from
// data/junkman/prices.xml, and the sale, which takes the items from the player's backpack and pays their price.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/abxml.php (POST items=ids, counts=amounts, in the same order): the price of those items; mode=sell (the
        /// main data's ActionLnk_autobuy, POST param[items], param[count], param[price]): sells them at that price,
        /// which must be the quote's (the error when an item is not the player's or the price differs; not_in_trade when the
        /// player is no longer at the junkman).
        /// </summary>
        [Script("xml/abxml.php")]
        private bool Junkman(Call call)
        {
            var selling = call["mode"] == "sell";
            if (selling && (string)LoadPlayer(call.Login).Root.Element("main").Attribute("state") != "autobuyBuildingObject")
            {
                AnswerError(call, "not_in_trade");
                return true;
            }
            var items = LoadItems(call.Login);
            var offer = Offer(items, call[selling ? "param[items]" : "items"], call[selling ? "param[count]" : "counts"]);
            if (offer == null)
            {
                AnswerError(call, "You do not have these items.");
                return true;
            }
            var prices = XDocument.Load(Path.Combine(DataDir, "junkman", "prices.xml")).Root;
            long price = offer.Sum(o => o.amount * ((long?)prices.Elements("price").FirstOrDefault(p => (string)p.Attribute("art_id") == (string)o.item.Attribute("art_id"))
                ?.Attribute("value") ?? (long)prices.Attribute("default")));
            if (!selling)
            {
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("value", price)));
                return true;
            }
            if (call["param[price]"] != price.ToString(CultureInfo.InvariantCulture))
            {
                AnswerError(call, "The junkman's price has changed.");
                return true;
            }
            foreach (var (item, amount) in offer)
            {
                var held = (int?)item.Attribute("amount") ?? 1;
                if (amount == held) item.Remove();
                else item.SetAttributeValue("amount", held - amount);
            }
            items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
            Pay(call.Login, -price); // the junkman pays: the player's money grows by the price
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("summ", price),
                new XAttribute("items", call["param[items]"])));
            return true;
        }

        /// <summary>The backpack's items with those ids and how many of each; null when one is not there or short.</summary>
        private static List<(XElement item, int amount)> Offer(XDocument items, string ids, string counts)
        {
            var idList = (ids ?? "").Split(',', System.StringSplitOptions.RemoveEmptyEntries);
            var countList = (counts ?? "").Split(',', System.StringSplitOptions.RemoveEmptyEntries);
            if (idList.Length == 0 || idList.Length != countList.Length) return null;
            var offer = idList.Select((id, i) => (item: items.Root.Element("backpack").Elements("item").FirstOrDefault(e => (string)e.Attribute("id") == id),
                amount: int.TryParse(countList[i], out var n) ? n : 0)).ToList();
            return offer.All(o => o.item != null && o.amount > 0 && o.amount <= ((int?)o.item.Attribute("amount") ?? 1)) ? offer : null;
        }
    }
}
