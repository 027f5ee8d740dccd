// The game server stand-in's bank (see Server.cs): xml/bankxml.php (the chests, the safe and the services: cells,
// extended access, exchange), the action link that puts items in and takes them out, and the chests' and the safe's
// sort order, from the player's data/bank/<login>.xml; money and backpack as in Server.Auction.cs.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string BankPath(string login) => Path.Combine(DataDir, "bank", login + ".xml");

        /// <summary>The player's bank; an account without a file has one chest and an empty safe.</summary>
        private XDocument LoadBank(string login) => File.Exists(BankPath(login))
            ? XDocument.Load(BankPath(login), LoadOptions.PreserveWhitespace)
            : new XDocument(new XElement("bank", new XAttribute("current_safe", "1"), new XAttribute("cell_cost", "300"), new XAttribute("cells_quantity", "1"),
                new XAttribute("safe_cell_cost", "2"), new XAttribute("access_price", "5"), new XAttribute("access_days", "30"), new XAttribute("access_left", "0"),
                new XAttribute("rate", "100"), new XElement("safe", new XAttribute("id", "1"), new XAttribute("title", "Bank"), new XAttribute("cell_count", "4"),
                    new XAttribute("clan_safe", "0"), new XAttribute("clan_allow", "0")), new XElement("real", new XAttribute("cells", "2"))));

        private void SaveBank(string login, XDocument bank)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(BankPath(login)));
            bank.Save(BankPath(login), SaveOptions.DisableFormatting);
        }

        /// <summary>The chest of that id, or the safe for "real".</summary>
        private static XElement Storage(XElement bank, string safeId) => safeId == "real"
            ? bank.Element("real")
            : bank.Elements("safe").FirstOrDefault(safe => (string)safe.Attribute("id") == safeId);

        private static bool HasAccess(XElement bank) => (int)bank.Attribute("access_left") > 0;

        [Script("xml/bankxml.php")]
        private bool Bank(Call call)
        {
            var bankFile = LoadBank(call.Login);
            var bank = bankFile.Root;
            var current = Storage(bank, (string)bank.Attribute("current_safe"));
            var real = bank.Element("real");
            XElement answer;
            switch (call["action"] ?? call["t"])
            {
                case "safe_get_content_matrix":
                    answer = new XElement("root", new XAttribute("current_safe_id", (string)current.Attribute("id")),
                        new XAttribute("all_safes_actions_allow", HasAccess(bank) ? "1" : "0"), new XAttribute("current_safe_title", (string)current.Attribute("title")),
                        new XAttribute("new_cell_cost", (string)bank.Attribute("cell_cost")), new XAttribute("new_cells_quantity", (string)bank.Attribute("cells_quantity")),
                        new XElement("SafesList", bank.Elements("safe").Select(safe => new XElement("safe", safe.Attributes(),
                            new XElement("items", safe.Elements("item").Select(item => new XElement("item", new[] { "id", "color", "art_id", "amount" }
                                .Select(name => item.Attribute(name)), new XAttribute("title", (string)item.Element("title")))))))));
                    break;
                case "safe_get_content_items":
                    var ids = (call["item_ids"] ?? "").Split(',');
                    answer = new XElement("root", new XElement("items", bank.Elements("safe").Elements("item").Where(item => ids.Contains((string)item.Attribute("id")))));
                    break;
                case "safe_real_get_content":
                    answer = new XElement("root", new XAttribute("cells_num", (string)real.Attribute("cells")),
                        new XAttribute("new_cell_cost", (string)bank.Attribute("safe_cell_cost")), real.Elements("item"));
                    break;
                case "info":
                    answer = new XElement("root", new XElement("super_access_timelimit", (string)bank.Attribute("access_days")),
                        new XElement("super_access_price", (string)bank.Attribute("access_price")), new XElement("rate", (string)bank.Attribute("rate")),
                        new XElement("super_access_lefttime", (string)bank.Attribute("access_left")));
                    break;
                case "safe_buy_new_cell":
                    var chest = Storage(bank, call["safe_id"]);
                    var cells = (int)bank.Attribute("cells_quantity");
                    if (chest != current) answer = Error("Cells are bought in the bank of their town.");
                    else if (call["price"] != (string)bank.Attribute("cell_cost")) answer = Error("The price has changed.");
                    else if (!Pay(call.Login, (long)bank.Attribute("cell_cost"))) answer = Error(NotEnoughMoney);
                    else
                    {
                        chest.SetAttributeValue("cell_count", (int)chest.Attribute("cell_count") + cells);
                        answer = new XElement("root", new XAttribute("error", "0"), new XAttribute("cells_num", (string)chest.Attribute("cell_count")),
                            new XAttribute("new_cell_cost", (string)bank.Attribute("cell_cost")), new XAttribute("new_cells_quantity", cells));
                    }
                    break;
                case "safe_buy_new_cell_cry":
                    if (!PayCrystalsOrArticules(call.Login, call["crystall"], call["art_price"], (string)bank.Attribute("safe_cell_cost"), out answer)) break;
                    real.SetAttributeValue("cells", (int)real.Attribute("cells") + 1);
                    answer = new XElement("root", new XAttribute("error", "0"), new XAttribute("cells_num", (string)real.Attribute("cells")),
                        new XAttribute("new_cell_cost", (string)bank.Attribute("safe_cell_cost")));
                    break;
                case "safe_buy_all_safes_access":
                    if (!PayCrystalsOrArticules(call.Login, call["crystall"], call["art_price"], (string)bank.Attribute("access_price"), out answer)) break;
                    bank.SetAttributeValue("access_left", (int)bank.Attribute("access_left") + (int)bank.Attribute("access_days") * 86400);
                    break;
                case "exchange":
                    decimal.TryParse(call["amount"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var amount);
                    long.TryParse(call["summ"], out var sum);
                    if (amount <= 0 || sum != (long)Math.Round(amount * (int)bank.Attribute("rate"), MidpointRounding.AwayFromZero)) answer = Error("The rate has changed.");
                    else if (!Pay(call.Login, amount, "user_money_real")) answer = Error("You have not enough crystals.");
                    else
                    {
                        Pay(call.Login, -sum);
                        answer = Error("0");
                    }
                    break;
                default:
                    return false;
            }
            if ((string)answer.Attribute("error") == "0") SaveBank(call.Login, bankFile);
            AnswerXml(call.Context, answer);
            return true;
        }

        private static XElement Error(string error) => new XElement("root", new XAttribute("error", error));

        /// <summary>Pays the price in crystals (crystall) or articules (art_price), as the client asks; the error answer if it cannot.</summary>
        private bool PayCrystalsOrArticules(string login, string crystals, string articules, string price, out XElement answer)
        {
            var inCrystals = crystals != "0";
            answer = Error("0");
            if ((inCrystals ? crystals : articules) != price) answer = Error("The price has changed.");
            else if (!Pay(login, decimal.Parse(price), inCrystals ? "user_money_real" : "art_coin_count"))
                answer = Error(inCrystals ? "You have not enough crystals." : "You have not enough articules.");
            return (string)answer.Attribute("error") == "0";
        }

        /// <summary>
        /// The bank's action link: mode=put moves amount pieces of the backpack's item_id into the chest safe_id (or the
        /// safe, "real"), mode=get takes them out; another town's chest needs the extended access, a new item a free cell.
        /// Answers the id the item now has (new_item_id).
        /// </summary>
        [Script("xml/bank_safe_action.php")]
        private bool BankTransfer(Call call)
        {
            var bankFile = LoadBank(call.Login);
            var bank = bankFile.Root;
            var storage = Storage(bank, call["safe_id"]);
            int.TryParse(call["amount"], out var amount);
            string error = null;
            long newId = 0;
            var isChest = storage?.Name == "safe";
            if (storage == null) error = "There is no such chest.";
            else if (isChest && (string)storage.Attribute("id") != (string)bank.Attribute("current_safe") && !HasAccess(bank))
                error = "The chests of other towns need the extended access.";
            else if (call["mode"] == "put")
            {
                var cells = (int?)storage.Attribute(isChest ? "cell_count" : "cells") ?? 0;
                if (storage.Elements("item").Count() >= cells) error = "There is no free cell.";
                else if (TakeItem(call.Login, call["item_id"], amount) is not { } item) error = "You have not so many of this item.";
                else
                {
                    newId = NewItemId(call.Login);
                    item.SetAttributeValue("id", newId);
                    item.SetAttributeValue("amount", amount);
                    storage.Add(item);
                }
            }
            else if (call["mode"] == "get")
            {
                var item = storage.Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == call["item_id"]);
                if (item == null || amount < 1 || (int)item.Attribute("amount") < amount) error = "There is no such item here.";
                else
                {
                    newId = GiveItem(call.Login, item, amount);
                    UseUp(item, amount);
                }
            }
            else return false;
            if (error == null) SaveBank(call.Login, bankFile);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", error ?? "0"), error == null ? new XAttribute("new_item_id", newId) : null));
            return true;
        }

        /// <summary>srv/user/bpxml?mode=save_sort of a chest (sort_mode safe_id) or the safe (safe_real): its items in the posted order.</summary>
        [Script("srv/user/bpxml")]
        private bool BankSort(Call call)
        {
            if (call["mode"] != "save_sort" || !(call["sort_mode"] ?? "").StartsWith("safe_")) return false;
            var bankFile = LoadBank(call.Login);
            var storage = Storage(bankFile.Root, call["sort_mode"].Substring(5));
            var ids = (call["sort"] ?? "").Split(',').ToList();
            if (storage != null)
            {
                var items = storage.Elements("item").ToList();
                items.Remove();
                storage.Add(items.OrderBy(item => ids.IndexOf((string)item.Attribute("id")) is var i && i < 0 ? int.MaxValue : i));
                SaveBank(call.Login, bankFile);
            }
            AnswerXml(call.Context, Error("0"));
            return true;
        }
    }
}
