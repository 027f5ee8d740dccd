// The game server stand-in's auction house and exchange (see Server.cs): the auction's lists and actions at the links
// its main data names (data/buildings/auctionBuildingObject.xml, Server.Economy.cs) and the exchange's xml/bursexml.php,
// from the lots and buy orders of data/auction/lots.xml. Money is the players' coins (user_money of players/<login>.xml),
// items their backpack (items/<login>.xml); each action answers error="0" and writes the change, or the error it meets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string LotsPath => Path.Combine(DataDir, "auction", "lots.xml");

        private XDocument LoadLots() => XDocument.Load(LotsPath, LoadOptions.PreserveWhitespace);

        /// <summary>The auction's settings: the exchange's orders the main data counts are the player's own.</summary>
        private XElement WithOwnOrdersCount(string login, XElement main)
        {
            var config = main.Element("left_frame")?.Element("fv")?.Elements("param")
                .FirstOrDefault(p => (string)p.Element("name") == "auctionConfig")?.Element("value")?.Element("root");
            config?.SetAttributeValue("burse_entries_cur_qty", LoadLots().Root.Elements("entry").Count(entry => (string)entry.Attribute("owner") == login));
            return main;
        }

        /// <summary>A new item id, above every id of the player's items, the lots and the player's bank.</summary>
        private long NewItemId(string login)
        {
            var files = new[] { ItemsPath(login), LotsPath, BankPath(login) }.Where(File.Exists);
            return files.SelectMany(file => XDocument.Load(file).Descendants("item")).Select(item => (long?)item.Attribute("id") ?? 0).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>Puts a copy of the item, amount pieces under a new id, in the player's backpack, and gives that id.</summary>
        private long GiveItem(string login, XElement item, int amount)
        {
            var id = NewItemId(login);
            var items = LoadItems(login);
            var copy = new XElement(item);
            copy.SetAttributeValue("id", id);
            copy.SetAttributeValue("amount", amount);
            copy.SetAttributeValue("tab", (string)copy.Attribute("tab") ?? "backpack");
            items.Root.Element("backpack").Add(copy);
            items.Save(ItemsPath(login), SaveOptions.DisableFormatting);
            return id;
        }

        /// <summary>Takes amount pieces of the backpack's item of that id; the item taken, or null if there are not so many.</summary>
        private XElement TakeItem(string login, string id, int amount)
        {
            var items = LoadItems(login);
            var item = items.Root.Element("backpack").Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == id);
            if (item == null || amount < 1 || (int)item.Attribute("amount") < amount) return null;
            var taken = new XElement(item);
            UseUp(item, amount);
            items.Save(ItemsPath(login), SaveOptions.DisableFormatting);
            return taken;
        }

        /// <summary>A lot or buy order as the client's list reads it: its owner, bidder, prices, time left and item.</summary>
        private XElement LotAnswer(string login, XElement lot)
        {
            var accounts = ReadAccounts();
            string Uid(string who) => accounts.FirstOrDefault(a => a.login == who).uid ?? "0";
            string Level(string who) => who == null ? "0" : (string)LoadPlayer(who).Root.Element("user_info").Element("level") ?? "1";
            var owner = (string)lot.Attribute("owner");
            var bidder = (string)lot.Attribute("bidder");
            var item = lot.Element("item");
            var answer = new XElement("lot", new XAttribute("id", (string)lot.Attribute("id")),
                new XAttribute("owner_uid", Uid(owner)), new XAttribute("owner_nick", owner), new XAttribute("owner_level", Level(owner)),
                new XAttribute("anonymous", (string)lot.Attribute("anonymous") ?? "0"), new XAttribute("full_sell", (string)lot.Attribute("full_sell") ?? "0"),
                new XAttribute("expire_lot", (string)lot.Attribute("expire_lot") ?? "0"),
                new XElement("items", item));
            if (lot.Name == "lot")
                answer.Add(new XAttribute("is_favorite", ((string)lot.Attribute("favorite") ?? "").Split(' ').Contains(login) ? "1" : "0"),
                    new XAttribute("bidder_uid", bidder == null ? "0" : Uid(bidder)), new XAttribute("bidder_nick", bidder ?? ""),
                    new XAttribute("bidder_level", Level(bidder)), new XAttribute("bid_price", (string)lot.Attribute("bid_price")),
                    new XAttribute("min_bid_step", (string)lot.Attribute("min_bid_step")), new XAttribute("buyout_price", (string)lot.Attribute("buyout_price")));
            else
            {
                var have = Holding(LoadItems(login), (string)item.Attribute("art_id"));
                answer.Add(new XAttribute("burse_price", (string)lot.Attribute("price") ?? "0"), new XAttribute("burse_demand", (string)lot.Attribute("demand") ?? "0"),
                    new XAttribute("burse_in_stock", have), new XAttribute("have", have));
            }
            return answer;
        }

        /// <summary>The list's filters (level, title, category, colours), its sort (1 time left, 2 price) and page.</summary>
        private void AnswerLots(Call call, IEnumerable<XElement> lots)
        {
            int Number(string field, int otherwise) => int.TryParse(call[field], out var n) ? n : otherwise;
            var colors = call["item_color_id"]?.Split(',');
            var found = lots.Where(lot =>
            {
                var item = lot.Element("item") ?? lot.Element("items").Element("item");
                var level = (int?)item.Attribute("level") ?? 0;
                return level >= Number("level_from", 0) && level <= Number("level_to", int.MaxValue)
                    && (call["title"] == null || ((string)item.Element("title") ?? "").Contains(call["title"], StringComparison.OrdinalIgnoreCase))
                    && (call["item_kind_grp"] == null || (string)lot.Attribute("kind_grp") == call["item_kind_grp"])
                    && (call["item_kind"] == null || (string)lot.Attribute("kind") == call["item_kind"])
                    && (colors == null || colors.Contains(((string)item.Attribute("color") ?? "").TrimStart('#').ToLowerInvariant()));
            });
            if (call["sort_field"] == "1") found = found.OrderBy(lot => (int?)lot.Attribute("expire_lot") ?? 0);
            if (call["sort_field"] == "2") found = found.OrderBy(lot => (long?)lot.Attribute("bid_price") ?? (long?)lot.Attribute("price") ?? 0);
            var all = found.ToList();
            var size = Math.Max(Number("page_size", 5), 1);
            var pages = (all.Count + size - 1) / size;
            var page = Math.Min(Math.Max(Number("page_number", 1), 1), Math.Max(pages, 1));
            AnswerXml(call.Context, new XElement("root", new XAttribute("num_pages", pages), new XAttribute("page", pages == 0 ? 0 : page),
                new XElement("lot_list", all.Skip((page - 1) * size).Take(size).Select(lot => lot.Attribute("owner") != null ? LotAnswer(call.Login, lot) : lot))));
        }

        /// <summary>The auction's list: ownership 1 the player's lots, 2 those the player bid on, 3 all, 4 the favourites.</summary>
        [Script("xml/auctionxml.php")]
        private bool AuctionList(Call call)
        {
            if (call["mode"] != "list") return false;
            AnswerLots(call, LoadLots().Root.Elements("lot").Where(lot => call["ownership"] switch
            {
                "1" => (string)lot.Attribute("owner") == call.Login,
                "2" => (string)lot.Attribute("bidder") == call.Login,
                "4" => ((string)lot.Attribute("favorite") ?? "").Split(' ').Contains(call.Login),
                _ => true
            }));
            return true;
        }

        /// <summary>Puts lot_cnt lots of item_cnt pieces of the backpack's item_id up, each paying its expected_tax.</summary>
        [Script("xml/auction_add.php")]
        private bool AuctionAdd(Call call)
        {
            int.TryParse(call["item_cnt"], out var pieces);
            int.TryParse(call["lot_cnt"], out var count);
            long.TryParse(call["expected_tax"], out var tax);
            if (!Pay(call.Login, tax * count))
            {
                AnswerError(call, NotEnoughMoney);
                return true;
            }
            var item = TakeItem(call.Login, call["item_id"], pieces * count);
            if (item == null)
            {
                Pay(call.Login, -tax * count);
                AnswerError(call, "You have not so many of this item.");
                return true;
            }
            var lots = LoadLots();
            var nextId = lots.Root.Elements().Select(lot => (int)lot.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
            var config = XDocument.Load(Path.Combine(DataDir, "buildings", "auctionBuildingObject.xml")).Descendants("kind_group");
            var kind = (string)item.Attribute("kind") ?? "";
            for (var i = 0; i < count; i++)
            {
                var lotItem = new XElement(item);
                lotItem.SetAttributeValue("id", NewItemId(call.Login) + i);
                lotItem.SetAttributeValue("amount", pieces);
                lotItem.SetAttributeValue("tab", null);
                lots.Root.Add(new XElement("lot", new XAttribute("id", nextId + i), new XAttribute("owner", call.Login),
                    new XAttribute("bid_price", call["initial_price"] ?? "0"), new XAttribute("min_bid_step", call["min_bid_step"] ?? "0"),
                    new XAttribute("buyout_price", call["buyout_price"] ?? "0"), new XAttribute("expire_lot", call["lot_lifetime"] ?? "0"),
                    new XAttribute("kind_grp", (string)config.FirstOrDefault(g => g.Elements("kind").Any(k => (string)k.Attribute("id") == kind))?.Attribute("id") ?? ""),
                    new XAttribute("kind", kind), new XAttribute("favorite", ""), lotItem));
            }
            lots.Save(LotsPath, SaveOptions.DisableFormatting);
            AnswerError(call, "0");
            return true;
        }

        /// <summary>Takes the player's lot back: its item returns to the backpack, its bid to the bidder.</summary>
        [Script("xml/auction_remove.php")]
        private bool AuctionRemove(Call call)
        {
            var lots = LoadLots();
            var lot = lots.Root.Elements("lot").FirstOrDefault(l => (string)l.Attribute("id") == call["lot_id"]);
            if (lot == null || (string)lot.Attribute("owner") != call.Login)
            {
                AnswerError(call, "This is not your lot.");
                return true;
            }
            if (lot.Attribute("bidder") != null) Pay((string)lot.Attribute("bidder"), -(long)lot.Attribute("bid_price"));
            var item = lot.Element("item");
            lot.Remove();
            lots.Save(LotsPath, SaveOptions.DisableFormatting);
            GiveItem(call.Login, item, (int)item.Attribute("amount"));
            AnswerError(call, "0");
            return true;
        }

        /// <summary>
        /// A bid of bid_price (paid with its expected_tax; the bidder before gets theirs back): at least the last bid and
        /// the bid step, or the buyout price, which buys the lot: its item goes to the buyer, the money to its owner.
        /// </summary>
        [Script("xml/auction_bid.php")]
        private bool AuctionBid(Call call)
        {
            var lots = LoadLots();
            var lot = lots.Root.Elements("lot").FirstOrDefault(l => (string)l.Attribute("id") == call["lot_id"]);
            long.TryParse(call["bid_price"], out var bid);
            long.TryParse(call["expected_tax"], out var tax);
            var buyout = lot == null ? 0 : (long)lot.Attribute("buyout_price");
            string error = null;
            if (lot == null) error = "This lot is gone.";
            else if ((string)lot.Attribute("owner") == call.Login) error = "You cannot bid on your own lot.";
            else if (bid < (long)lot.Attribute("bid_price") + (long)lot.Attribute("min_bid_step") && !(buyout > 0 && bid >= buyout)) error = "The bid is too low.";
            else if (!Pay(call.Login, bid + tax)) error = NotEnoughMoney;
            if (error != null)
            {
                AnswerError(call, error);
                return true;
            }
            if (lot.Attribute("bidder") != null) Pay((string)lot.Attribute("bidder"), -(long)lot.Attribute("bid_price"));
            if (buyout > 0 && bid >= buyout)
            {
                lot.Remove();
                Pay((string)lot.Attribute("owner"), -bid);
                GiveItem(call.Login, lot.Element("item"), (int)lot.Element("item").Attribute("amount"));
            }
            else
            {
                lot.SetAttributeValue("bid_price", bid);
                lot.SetAttributeValue("bidder", call.Login);
            }
            lots.Save(LotsPath, SaveOptions.DisableFormatting);
            AnswerError(call, "0");
            return true;
        }

        /// <summary>is_favorite 1 keeps the lot among the player's favourites, 0 drops it.</summary>
        [Script("xml/auction_favorite.php")]
        private bool AuctionFavorite(Call call)
        {
            var lots = LoadLots();
            var lot = lots.Root.Elements("lot").FirstOrDefault(l => (string)l.Attribute("id") == call["lot_id"]);
            if (lot == null)
            {
                AnswerError(call, "This lot is gone.");
                return true;
            }
            var logins = ((string)lot.Attribute("favorite") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(l => l != call.Login).ToList();
            if (call["is_favorite"] == "1") logins.Add(call.Login);
            lot.SetAttributeValue("favorite", string.Join(" ", logins));
            lots.Save(LotsPath, SaveOptions.DisableFormatting);
            AnswerError(call, "0");
            return true;
        }

        /// <summary>
        /// The exchange. mode=list: ownership 1 every buy order (have=1: those the player can sell to), 2 the player's own,
        /// 3 the items a new order may ask for (items/articles.xml), with how many the player has. mode=add places an order,
        /// mode=sell sells to one, mode=remove withdraws one's own.
        /// </summary>
        [Script("xml/bursexml.php")]
        private bool Exchange(Call call)
        {
            var lots = LoadLots();
            var entry = lots.Root.Elements("entry").FirstOrDefault(e => (string)e.Attribute("id") == call["lot_id"]);
            switch (call["mode"])
            {
                case "list" when call["ownership"] == "3":
                    AnswerLots(call, LoadArticles().Elements("item").Select(item =>
                    {
                        var have = Holding(LoadItems(call.Login), (string)item.Attribute("art_id"));
                        return new XElement("lot", new XAttribute("id", (string)item.Attribute("art_id")), new XAttribute("have", have),
                            new XElement("items", new XElement(item.Name, item.Attributes(), new XAttribute("id", (string)item.Attribute("art_id")), item.Nodes())));
                    }));
                    return true;
                case "list":
                    AnswerLots(call, lots.Root.Elements("entry").Where(e => call["ownership"] == "2"
                        ? (string)e.Attribute("owner") == call.Login
                        : call["have"] != "1" || Holding(LoadItems(call.Login), (string)e.Element("item").Attribute("art_id")) > 0));
                    return true;
                case "add":
                    return ExchangeAdd(call, lots);
                case "sell":
                    return ExchangeSell(call, lots, entry);
                case "remove":
                    if (entry == null || (string)entry.Attribute("owner") != call.Login)
                    {
                        AnswerError(call, "This is not your order.");
                        return true;
                    }
                    entry.Remove();
                    lots.Save(LotsPath, SaveOptions.DisableFormatting);
                    Pay(call.Login, -(long)entry.Attribute("price") * (long)entry.Attribute("demand"));
                    AnswerError(call, "0");
                    return true;
            }
            return false;
        }

        /// <summary>A buy order of lot_cnt pieces of the articule item_id at price each, paid now with its expected_tax.</summary>
        private bool ExchangeAdd(Call call, XDocument lots)
        {
            long.TryParse(call["price"], out var price);
            int.TryParse(call["lot_cnt"], out var demand);
            long.TryParse(call["expected_tax"], out var tax);
            var item = LoadArticles().Elements("item").FirstOrDefault(i => (string)i.Attribute("art_id") == call["item_id"]);
            var max = (int)XDocument.Load(Path.Combine(DataDir, "buildings", "auctionBuildingObject.xml")).Descendants("root").First().Attribute("burse_entries_max_qty");
            string error = null;
            if (item == null || demand < 1 || price < 1) error = "There is no such item.";
            else if (lots.Root.Elements("entry").Count(e => (string)e.Attribute("owner") == call.Login) >= max) error = "You have placed all the orders you may.";
            else if (!Pay(call.Login, price * demand + tax)) error = NotEnoughMoney;
            if (error != null)
            {
                AnswerError(call, error);
                return true;
            }
            lots.Root.Add(new XElement("entry", new XAttribute("id", lots.Root.Elements().Select(e => (int)e.Attribute("id")).DefaultIfEmpty(0).Max() + 1),
                new XAttribute("owner", call.Login), new XAttribute("price", price), new XAttribute("demand", demand),
                new XAttribute("full_sell", call["full_sell"] ?? "0"), new XAttribute("anonymous", call["anonymous"] ?? "0"),
                new XAttribute("expire_lot", call["lot_lifetime"] ?? "0"), new XElement(item)));
            lots.Save(LotsPath, SaveOptions.DisableFormatting);
            AnswerError(call, "0");
            return true;
        }

        /// <summary>Sells count pieces to the order: they go from the seller's backpack to its owner's, the price less the tax to the seller.</summary>
        private bool ExchangeSell(Call call, XDocument lots, XElement entry)
        {
            int.TryParse(call["count"], out var count);
            long.TryParse(call["expected_tax"], out var tax);
            var demand = entry == null ? 0 : (int)entry.Attribute("demand");
            var articleId = (string)entry?.Element("item").Attribute("art_id");
            string error = null;
            if (entry == null) error = "This order is gone.";
            else if ((string)entry.Attribute("owner") == call.Login) error = "You cannot sell to your own order.";
            else if (count < 1 || count > demand || ((string)entry.Attribute("full_sell") == "1" && count != demand)) error = "The order does not take so many.";
            else if (Holding(LoadItems(call.Login), articleId) < count) error = "You have not so many of this item.";
            if (error != null)
            {
                AnswerError(call, error);
                return true;
            }
            var items = LoadItems(call.Login);
            Take(items, articleId, count);
            items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
            GiveItem((string)entry.Attribute("owner"), entry.Element("item"), count);
            Pay(call.Login, tax - (long)entry.Attribute("price") * count);
            if (demand == count) entry.Remove();
            else entry.SetAttributeValue("demand", demand - count);
            lots.Save(LotsPath, SaveOptions.DisableFormatting);
            AnswerError(call, "0");
            return true;
        }
    }
}
