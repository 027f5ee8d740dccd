// The game server stand-in's town hall (part 004's town hall, see Server.cs): xml/heraldxml.php, the clan's lobby and
// coffers from data/townhall/<clan id>.xml with the clan of data/clans, the clan registration entries from
// data/townhall/registration.xml and townhall/entries/<login>.xml, and the entries' picture uploads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private readonly Dictionary<string, string> uploadTokens = new Dictionary<string, string>(); // login -> token

        private string TownHallPath(string file) => Path.Combine(DataDir, "townhall", file + ".xml");

        /// <summary>
        /// xml/heraldxml.php: t=clanInfo the lobby of the player's clan, t=setMoney / t=setMoneyReal a deposit into the
        /// coffers (clanMoneyType 2 pays the player's debt first, the rest is prepaid); t=info, t=wordcheck, t=save
        /// (clan_action_save, clan_action_send, which pays the price, clan_action_cancel, which gives it back), t=getToken
        /// and t=save_graphics / t=save_icon (the PNG posted as Filedata with the token) the registration entry.
        /// </summary>
        [Script("xml/heraldxml.php")]
        private bool HeraldXml(Call call)
        {
            switch (call["t"])
            {
                case "clanInfo":
                    AnswerXml(call.Context, ClanLobby(call.Login));
                    return true;
                case "setMoney":
                case "setMoneyReal":
                    AnswerXml(call.Context, Deposit(call.Login, call["t"] == "setMoneyReal", call["clanMoney"] ?? call["clanMoneyReal"], call["clanMoneyType"]));
                    return true;
                case "info":
                    AnswerXml(call.Context, Entry(call.Login));
                    return true;
                case "wordcheck":
                    var word = call["word_check"] ?? "";
                    AnswerXml(call.Context, Error(((string)XDocument.Load(TownHallPath("registration")).Root.Attribute("banned")).Split(',')
                        .Any(banned => word.Contains(banned, StringComparison.OrdinalIgnoreCase)) ? "The word is not allowed." : "0"));
                    return true;
                case "save":
                    AnswerXml(call.Context, SaveEntry(call));
                    return true;
                case "getToken":
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                    lock (uploadTokens) uploadTokens[call.Login] = token;
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("token", token)));
                    return true;
                case "save_graphics":
                case "save_icon":
                    AnswerXml(call.Context, Upload(call));
                    return true;
            }
            return false;
        }

        /// <summary>The player's clan's lobby: its members by grade, the player's grade, money and debts, the coffers and fees.</summary>
        private XElement ClanLobby(string login)
        {
            var clan = ClanOf(login)?.Root;
            if (clan == null || !File.Exists(TownHallPath((string)clan.Attribute("id")))) return Error("You are not in a clan.");
            var hall = XDocument.Load(TownHallPath((string)clan.Attribute("id"))).Root;
            var assistants = ((string)hall.Attribute("assistants") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            XElement User(string name, XElement user)
            {
                var member = hall.Elements("member").FirstOrDefault(m => (string)m.Attribute("id") == (string)user.Attribute("id"));
                return new XElement(name, user.Attributes("id"), user.Attributes("nick"), new XAttribute("gender", "1"),
                    new XAttribute("rankTitle", clan.Elements("grade").FirstOrDefault(g => (string)g.Attribute("id") == (string)user.Attribute("grade"))?.Value ?? ""),
                    new XAttribute("userMoneyDebt", (string)member?.Attribute("moneyDebt") ?? "0"), new XAttribute("userMoneyRealDebt", (string)member?.Attribute("moneyRealDebt") ?? "0"));
            }
            XElement UserById(string name, string id) => User(name, clan.Elements("user").First(u => (string)u.Attribute("id") == id));
            var me = clan.Elements("user").First(u => (string)u.Attribute("nick") == login);
            var mine = hall.Elements("member").FirstOrDefault(m => (string)m.Attribute("id") == (string)me.Attribute("id"));
            var grade = (string)me.Attribute("id") == (string)clan.Attribute("owner") ? "1" : assistants.Contains((string)me.Attribute("id")) ? "5" : (string)me.Attribute("grade");
            var info = LoadPlayer(login).Root.Element("user_info");
            string Whole(string field, decimal scale = 1) => ((long)(decimal.Parse((string)info.Element(field) ?? "0", CultureInfo.InvariantCulture) * scale)).ToString();
            return new XElement("root", new XAttribute("error", "0"), hall.Attributes().Where(a => a.Name != "creator" && a.Name != "assistants"),
                new XAttribute("title", clan.Element("name").Value), new XAttribute("url", (string)clan.Attribute("url") ?? ""), new XAttribute("type", "clan"),
                clan.Attributes("id"), new XAttribute("icon", (string)clan.Attribute("graphics")), new XAttribute("timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds()),
                new XAttribute("clanGrade", grade), new XAttribute("maxUsersCount", (string)clan.Attribute("max_count")),
                new XAttribute("currentUsersCount", clan.Elements("user").Count()),
                new XAttribute("userMoney", Whole("user_money")), new XAttribute("userMoneyReal", Whole("user_money_real", 100)), new XAttribute("userMoneyTeeth", Whole("user_money_teeth")),
                new[] { "moneyDebt", "moneyRealDebt", "moneyDebtPrepayment", "moneyRealDebtPrepayment" }.Select(a => new XAttribute(a, (string)mine?.Attribute(a) ?? "0")),
                new XElement("users", clan.Elements("user").Select(u => User("user", u))),
                UserById("chief", (string)clan.Attribute("owner")), UserById("creator", (string)hall.Attribute("creator")),
                new XElement("assistants", assistants.Select(id => UserById("user", id))));
        }

        /// <summary>A deposit into the coffers, taken from the player's coins (copper) or crystals (hundredths).</summary>
        private XElement Deposit(string login, bool real, string amountText, string type)
        {
            var clan = ClanOf(login)?.Root;
            if (clan == null) return Error("You are not in a clan.");
            if (!long.TryParse(amountText, out var amount) || amount <= 0) return Error("Enter the amount.");
            if (!Pay(login, real ? amount / 100m : amount, real ? "user_money_real" : "user_money")) return Error(NotEnoughMoney);
            var hall = XDocument.Load(TownHallPath((string)clan.Attribute("id")));
            var coffer = real ? "clanMoneyReal" : "clanMoney";
            hall.Root.SetAttributeValue(coffer, (long)hall.Root.Attribute(coffer) + amount);
            var id = (string)clan.Elements("user").First(u => (string)u.Attribute("nick") == login).Attribute("id");
            var member = hall.Root.Elements("member").FirstOrDefault(m => (string)m.Attribute("id") == id);
            if (member == null) hall.Root.Add(member = new XElement("member", new XAttribute("id", id)));
            if (type == "2")
            {
                var (debt, prepaid) = real ? ("moneyRealDebt", "moneyRealDebtPrepayment") : ("moneyDebt", "moneyDebtPrepayment");
                var owed = (long?)member.Attribute(debt) ?? 0;
                member.SetAttributeValue(debt, Math.Max(0, owed - amount));
                member.SetAttributeValue(prepaid, ((long?)member.Attribute(prepaid) ?? 0) + Math.Max(0, amount - owed));
            }
            hall.Save(TownHallPath((string)clan.Attribute("id")));
            return Error("0");
        }

        private string EntryPath(string login) => TownHallPath(Path.Combine("entries", login));

        private XElement LoadEntry(string login) => File.Exists(EntryPath(login)) ? XDocument.Load(EntryPath(login)).Root : new XElement("entry", new XAttribute("state", 0));

        /// <summary>The player's registration entry with the defaults, the price and the player's coins.</summary>
        private XElement Entry(string login)
        {
            var registration = XDocument.Load(TownHallPath("registration")).Root;
            var entry = LoadEntry(login);
            return new XElement("root", new XAttribute("error", "0"), entry.Attributes(), registration.Attributes("price"),
                new XAttribute("user_money", (long)Money(login)), entry.Elements(), registration.Elements());
        }

        private XElement SaveEntry(Call call)
        {
            var entry = LoadEntry(call.Login);
            var price = (decimal)XDocument.Load(TownHallPath("registration")).Root.Attribute("price");
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (call["clan_action_cancel"] != null)
            {
                if ((int)entry.Attribute("state") == 2) Pay(call.Login, -price);
                entry.SetAttributeValue("state", 0);
            }
            else
            {
                if ((int)entry.Attribute("state") == 2) return Error("The entry is sent already.");
                foreach (var field in new[] { "title", "description", "statute", "url" })
                    if (call.Form.ContainsKey(field)) entry.SetElementValue(field, call.Form[field]);
                foreach (var field in new[] { "icon", "graphics", "def_icon", "def_graphics" })
                    if (call.Form.ContainsKey(field)) entry.SetAttributeValue(field, call.Form[field]);
                if (entry.Attribute("ctime") == null) entry.SetAttributeValue("ctime", now);
                var send = call["clan_action_send"] != null;
                if (send && string.IsNullOrWhiteSpace((string)entry.Element("title"))) return Error("Enter the clan's name.");
                if (send && !Pay(call.Login, price)) return Error(NotEnoughMoney);
                entry.SetAttributeValue("state", send ? 2 : 1);
                if (send) entry.SetAttributeValue("stime", now);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(EntryPath(call.Login)));
            entry.Save(EntryPath(call.Login));
            return Error("0");
        }

        /// <summary>
        /// An uploaded crest (save_graphics) or icon (save_icon) with the player's last token (used up): it becomes the
        /// entry's picture. The form reader keeps text only, so the file kept is a blank placeholder of the PNG.
        /// </summary>
        private XElement Upload(Call call)
        {
            string token;
            lock (uploadTokens) uploadTokens.Remove(call.Login, out token);
            if (token == null || token != call["uploadToken"]) return Error("The upload token is not valid.");
            // A PNG's signature (its first byte is no text) reads as "PNG" after the first character.
            if (!(call.Form.GetValueOrDefault("Filedata") ?? "").Substring(1).StartsWith("PNG")) return Error("Upload a PNG picture.");
            var arms = call["t"] == "save_graphics";
            var image = $"clanimages/{call.Login}_{(arms ? "arms" : "icon")}.png";
            Directory.CreateDirectory(Path.Combine(DataDir, "www", "files", "clanimages"));
            File.Copy(Path.Combine(DataDir, "www", "files", "clans", "7.png"), Path.Combine(DataDir, "www", "files", image), true);
            var entry = LoadEntry(call.Login);
            entry.SetAttributeValue(arms ? "graphics" : "icon", image);
            entry.SetAttributeValue(arms ? "def_graphics" : "def_icon", null);
            Directory.CreateDirectory(Path.GetDirectoryName(EntryPath(call.Login)));
            entry.Save(EntryPath(call.Login));
            return new XElement("root", new XAttribute("error", "0"), new XAttribute("img", image));
        }
    }
}
