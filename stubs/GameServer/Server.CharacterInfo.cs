// The game server stand-in's character info scripts (see Server.cs): the profile's save, the specs and the paid
// accounts of xml/persxml.php, and xml/accxml.php, from the player's <user_info> (players/<login>.xml), the specs of
// data/characterinfo/<login>.xml and the accounts on offer in data/characterinfo/accounts.xml.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>The player a call names by its uid field, else the signed-in one.</summary>
        private string Player(Call call) => call["uid"] == null ? call.Login : ReadAccounts().First(a => a.uid == call["uid"]).login;

        private XElement Accounts => XDocument.Load(Path.Combine(DataDir, "characterinfo", "accounts.xml")).Root;

        /// <summary>
        /// xml/persxml.php: mode=form&amp;act=save (the profile's personal name, motto, text, birthday and Skype, into the
        /// player's user_info), mode=chrs and mode=rep (the specs tables), mode=acc (the accounts on offer, the player's
        /// current one, 0 for the plain account, and its seconds left).
        /// </summary>
        [Script("xml/persxml.php")]
        private bool CharacterInfo(Call call)
        {
            switch (call["mode"])
            {
                case "form" when call["act"] == "save":
                    var player = LoadPlayer(call.Login);
                    var info = player.Root.Element("user_info");
                    foreach (var (field, element) in new[] { ("name", "personal_name"), ("motto", "personal_motto"), ("about", "personal_about") })
                        info.SetElementValue(element, call[field]);
                    var data = info.Element("personal_data") ?? new XElement("personal_data");
                    if (data.Parent == null) info.Add(data);
                    void Line(string name, string value)
                    {
                        data.Elements("line").Where(l => (string)l.Attribute("name") == name).Remove();
                        if (value != null) data.Add(new XElement("line", new XAttribute("name", name), value));
                    }
                    Line("Дата рождения", $"{call["dd"]}.{call["mm"]}.{call["yyyy"]}");
                    Line("Skype", call["icq"]);
                    player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
                    return true;
                case "chrs":
                case "rep":
                    var specs = Path.Combine(DataDir, "characterinfo", call.Login + ".xml");
                    AnswerXml(call.Context, (File.Exists(specs) ? XDocument.Load(specs).Root.Elements("root").FirstOrDefault(r => (string)r.Attribute("type") == call["mode"]) : null)
                        ?? new XElement("root", new XAttribute("type", call["mode"]), new XElement("items")));
                    return true;
                case "acc":
                    var user = LoadPlayer(call.Login).Root.Element("user_info");
                    var current = Accounts.Elements("acc").First(a => (string)a.Attribute("title") == ((string)user.Element("account") ?? "Copper"));
                    AnswerXml(call.Context, new XElement("root", new XAttribute("type", "acc"),
                        new XAttribute("current", (string)current.Attribute("id") == "17" ? "0" : (string)current.Attribute("id")),
                        new XAttribute("expiration", (string)user.Element("account_expire") ?? "0"), Accounts.Elements("acc")));
                    return true;
            }
            return false;
        }

        /// <summary>
        /// xml/accxml.php (acc_id, cost_id, summ, coin=1 to pay in articules): buys the account for that term with the
        /// player's crystals (or articules); a sum of 0 on the plain account's free cost resets the player to it.
        /// </summary>
        [Script("xml/accxml.php")]
        private bool BuyAccount(Call call)
        {
            var account = Accounts.Elements("acc").FirstOrDefault(a => (string)a.Attribute("id") == call["acc_id"]);
            var cost = account?.Elements("cost").FirstOrDefault(c => (string)c.Attribute("id") == call["cost_id"]);
            string error = null;
            if (cost == null) error = "There is no such account.";
            else if (call["coin"] == "1" ? !Pay(call.Login, decimal.Parse((string)cost.Attribute("art_price")), "art_coin_count")
                     : !Pay(call.Login, decimal.Parse((string)cost.Attribute("val")), "user_money_real"))
                error = NotEnoughMoney;
            if (error == null)
            {
                var player = LoadPlayer(call.Login);
                var info = player.Root.Element("user_info");
                info.SetElementValue("account", (string)account.Attribute("title"));
                info.SetElementValue("acc_icon", (string)account.Attribute("icon"));
                info.SetElementValue("account_expire", (int)cost.Attribute("days") * 24 * 3600);
                player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            }
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", error ?? "0")));
            return true;
        }
    }
}
