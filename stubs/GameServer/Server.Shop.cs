// The game server stand-in's shop scripts (see Server.cs): the tabs' items and discounts from data/shop/shop.xml, and
// the buy, which takes the price from the player's money and puts the items into the backpack.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private XElement Shop() => XDocument.Load(Path.Combine(DataDir, "shop", "shop.xml")).Root;

        /// <summary>
        /// xml/shop.php?mode=items (type= the tab): the tab's items, each with how many the player has, and its discounts;
        /// mode=buy (shop_item_ids, amount_list, optional discount= a discount of the item's tab): error="0", or the error
        /// when the player's money is short.
        /// </summary>
        [Script("xml/shop.php")]
        private bool ShopScript(Call call)
        {
            var items = LoadItems(call.Login);
            switch (call["mode"])
            {
                case "items":
                    var tab = Shop().Elements("tab").FirstOrDefault(t => (string)t.Attribute("id") == call["type"]);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("type", call["type"] ?? ""),
                        tab?.Elements("item").Select(item => new XElement(item.Name, item.Attributes(), new XAttribute("cnt_usr_items", Holding(items, (string)item.Attribute("art_id"))), item.Nodes())),
                        tab?.Element("sales")));
                    return true;
                case "buy":
                    var bought = Shop().Elements("tab").SelectMany(t => t.Elements("item")).FirstOrDefault(i => (string)i.Attribute("shop_item_id") == call["shop_item_ids"]);
                    int.TryParse(call["amount_list"], out var amount);
                    if (bought == null || amount < 1)
                    {
                        AnswerError(call, "There is no such item in the shop.");
                        return true;
                    }
                    var discount = bought.Parent.Element("sales")?.Elements("disc").FirstOrDefault(d => (string)d.Attribute("item") == call["discount"]);
                    if (!Pay(call.Login, Price((long)bought.Attribute("cost"), amount, discount)))
                    {
                        AnswerError(call, NotEnoughMoney);
                        return true;
                    }
                    Give(items, bought, amount);
                    items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                    AnswerError(call, "0");
                    return true;
            }
            return false;
        }

        /// <summary>The price of so many at that cost: a percent discount (val in hundredths of a percent) on each one,
        /// rounded up; an absolute one (val in hundredths) off the whole, leaving at least 1.</summary>
        private static long Price(long cost, int amount, XElement discount)
        {
            if (discount == null) return cost * amount;
            var value = (decimal)(int)discount.Attribute("val") / 100;
            return (int)discount.Attribute("type") == 0
                ? (long)Math.Ceiling(cost * (1 - value / 100)) * amount
                : Math.Max(1, cost * amount - (long)value);
        }
    }
}
