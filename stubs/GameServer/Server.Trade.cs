// The game server stand-in's trade and drilling deals (see Server.cs). trade/partners.xml holds the other players'
// sides (what each offers in a trade and brings to a drilling, with their items' full data); trade/<login>.xml is the
// account's deal in progress, kept as xml/tradexml.php answers its status (a trade's sender 1 user is the account's,
// a drilling's driller="1" user drills). The invitations (action.php's tradeinv, tradeact, incr_act) start a deal and
// put the account into its state (TradeObject, Incr_tradeObject); confirming or cancelling ends it.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string DealPath(string login) => Path.Combine(DataDir, "trade", login + ".xml");

        private XElement Partner(string nick, string id) => XDocument.Load(Path.Combine(DataDir, "trade", "partners.xml")).Root.Elements("partner")
            .FirstOrDefault(p => (string)p.Attribute("nick") == nick || (string)p.Attribute("id") == id);

        private void SetState(string login, string state)
        {
            var player = LoadPlayer(login);
            player.Root.Element("main").SetAttributeValue("state", state);
            player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
        }

        private void EndDeal(string login)
        {
            File.Delete(DealPath(login));
            SetState(login, "MainObject");
        }

        /// <summary>A deal's user: the account's own (hero's) or the partner's, with what the partner brings.</summary>
        private XElement DealUser(string id, string nick, string sender, string status, XElement offer = null)
        {
            var user = new XElement("user", new XAttribute("id", id), new XAttribute("sender", sender), new XAttribute("status", status),
                new XAttribute("money", (string)offer?.Attribute("money") ?? "0"), new XAttribute("tax", ((int?)offer?.Attribute("money") ?? 0) / 10),
                new XElement("nick", nick));
            if (offer != null) user.Add(offer.Attributes().Where(a => a.Name != "money"), offer.Elements());
            return user;
        }

        /// <summary>
        /// action.php?acode=tradeinv (the player invites param[nick]: the trade waits for the partner), tradeact (the
        /// player accepts the partner's, id: the trade starts with the partner's offer), incr_act (the player accepts the
        /// partner's invitation to drill the partner's item).
        /// </summary>
        [Script("action.php")]
        private bool StartDeal(Call call)
        {
            var acode = call["acode"];
            if (acode != "tradeinv" && acode != "tradeact" && acode != "incr_act") return false;
            var partner = Partner(call["param[nick]"], call["id"]);
            if (partner == null)
            {
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", $"There is no player {call["param[nick]"]}.")));
                return true;
            }
            var uid = ReadAccounts().First(a => a.login == call.Login).uid;
            var drill = acode == "incr_act";
            var deal = new XElement("root", new XAttribute("type", drill ? "drill" : "trade"), new XAttribute("id", 1),
                new XAttribute("status", acode == "tradeinv" ? 0 : 1), new XAttribute("money", 0));
            var partnerSide = DealUser((string)partner.Attribute("id"), (string)partner.Attribute("nick"), "0", "2", drill ? partner.Element("drill") : partner.Element("trade"));
            var ownSide = DealUser(uid, call.Login, "1", "0");
            if (drill)
            {
                partnerSide.SetAttributeValue("driller", 0);
                ownSide.SetAttributeValue("driller", 1);
            }
            deal.Add(partnerSide, ownSide);
            Directory.CreateDirectory(Path.GetDirectoryName(DealPath(call.Login)));
            deal.Save(DealPath(call.Login), SaveOptions.DisableFormatting);
            SetState(call.Login, drill ? "Incr_tradeObject" : "TradeObject");
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XElement("text",
                acode == "tradeinv" ? $"{partner.Attribute("nick").Value} is invited to trade." : "Done.")));
            return true;
        }

        /// <summary>
        /// xml/tradexml.php, t= status, items (sender, art_arr: the items' full data), add_item and remove_item (item_id,
        /// amount, of the player's backpack), set_money (amount, no more than the player has; a tenth more is the tax),
        /// ready, not_ready, confirm (both sides ready: the items and money change hands, or the partner's item is
        /// drilled for the money) and cancel; without a deal it answers not_in_trade.
        /// </summary>
        [Script("xml/tradexml.php")]
        private bool Deal(Call call)
        {
            var deal = File.Exists(DealPath(call.Login)) ? XDocument.Load(DealPath(call.Login)).Root : null;
            if (deal == null)
            {
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "not_in_trade")));
                return true;
            }
            var own = deal.Elements("user").First(u => (string)u.Attribute("sender") == "1");
            var partnerSide = deal.Elements("user").First(u => u != own);
            var partner = Partner((string)partnerSide.Element("nick"), null);
            var items = LoadItems(call.Login);
            int.TryParse(call["amount"], out var amount);
            string error = null;
            switch (call["t"])
            {
                case "items":
                    var ids = (call["art_arr"] ?? "").Split(',');
                    AnswerItems(call, new XElement("root", new XAttribute("error", "0"),
                        AllItems(items).Concat(partner.Element("items").Elements("item")).Where(i => ids.Contains((string)i.Attribute("id")))));
                    return true;
                case "add_item":
                case "remove_item":
                    var item = items.Root.Element("backpack").Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == call["item_id"]);
                    var offered = own.Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == call["item_id"]);
                    var now = ((int?)offered?.Attribute("amount") ?? 0) + (call["t"] == "add_item" ? amount : -amount);
                    if (item == null || amount <= 0 || now < 0 || now > ((int?)item.Attribute("amount") ?? 1))
                        error = "You cannot offer that.";
                    else if (now == 0)
                        offered.Remove();
                    else if (offered == null)
                        own.Add(new XElement("item", new XAttribute("id", call["item_id"]), new XAttribute("amount", now)));
                    else
                        offered.SetAttributeValue("amount", now);
                    break;
                case "set_money":
                    if (amount < 0 || amount + amount / 10 > Money(call.Login)) error = NotEnoughMoney;
                    else
                    {
                        own.SetAttributeValue("money", amount);
                        own.SetAttributeValue("tax", amount / 10);
                    }
                    break;
                case "ready":
                case "not_ready":
                    own.SetAttributeValue("status", call["t"] == "ready" ? 1 : 0);
                    break;
                case "cancel":
                    EndDeal(call.Login);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
                    return true;
                case "confirm":
                    if ((string)own.Attribute("status") == "0" || (string)partnerSide.Attribute("status") == "0")
                    {
                        error = "Both sides must be ready.";
                        break;
                    }
                    Exchange(call.Login, items, own, partnerSide, partner);
                    EndDeal(call.Login);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
                    return true;
            }
            if (error == null) deal.Document.Save(DealPath(call.Login), SaveOptions.DisableFormatting);
            var status = new XElement(deal);
            status.SetAttributeValue("error", error ?? "0");
            AnswerXml(call.Context, status);
            return true;
        }

        /// <summary>The deal done: a trade gives the player the partner's items and money for the player's; a drilling pays the driller.</summary>
        private void Exchange(string login, XDocument items, XElement own, XElement partnerSide, XElement partner)
        {
            if ((string)own.Parent.Attribute("type") == "trade")
            {
                foreach (var offered in own.Elements("item"))
                    UseUp(AllItems(items).First(i => (string)i.Attribute("id") == (string)offered.Attribute("id")), (int)offered.Attribute("amount"));
                foreach (var offered in partnerSide.Elements("item"))
                    Give(items, partner.Element("items").Elements("item").First(i => (string)i.Attribute("id") == (string)offered.Attribute("id")),
                        (int?)offered.Attribute("amount") ?? 1);
                items.Save(ItemsPath(login), SaveOptions.DisableFormatting);
            }
            var money = (int)partnerSide.Attribute("money") - (int)own.Attribute("money") - (int)own.Attribute("tax");
            var player = LoadPlayer(login);
            player.Root.Element("user_info").SetElementValue("user_money", (Money(login) + money).ToString(CultureInfo.InvariantCulture));
            player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
        }
    }
}
