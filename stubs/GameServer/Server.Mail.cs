// The game server stand-in's mail scripts (see Server.cs): srv/mail/* and game.php?mode=xml&flName=mail, from each
// account's data/mail/<login>.xml (letters received and sent, the name book). Sending puts the letter into the
// addressee's inbox and the sender's sent list and takes the items and money from the sender; taking a letter's
// attachments gives them to the addressee (cash on delivery: the addressee pays the sender first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private const int LetterCost = 10, LetterTax = 5, CodTax = 3;

        private string MailPath(string login) => Path.Combine(DataDir, "mail", login + ".xml");

        private XDocument LoadMail(string login) => File.Exists(MailPath(login)) ? XDocument.Load(MailPath(login))
            : new XDocument(new XElement("mail", new XElement("inbox"), new XElement("sent"), new XElement("notebook")));

        private void SaveMail(string login, XDocument mail) => mail.Save(MailPath(login));

        private static XElement Answer(string error = "0") => new XElement("root", new XAttribute("error", error));

        /// <summary>The letter as the lists and the reading (its own root, error="0") show it: its lifetime left (ltime) added.</summary>
        private static XElement Letter(XElement letter, string name) => new XElement(name, name == "root" ? new XAttribute("error", "0") : null, letter.Attributes(),
            new XAttribute("ltime", Math.Max(0, (long)letter.Attribute("expire") - DateTimeOffset.UtcNow.ToUnixTimeSeconds())), letter.Elements());

        /// <summary>The ids of an ids={1,2,3} field.</summary>
        private static List<string> Ids(Call call) => (call["ids"] ?? "").Trim('{', '}').Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();

        private string LoginOfNick(string nick) => ReadAccounts().FirstOrDefault(a => a.login == nick).login;

        private string Uid(string login) => ReadAccounts().First(a => a.login == login).uid;

        /// <summary>srv/mail/config: the player's money and the postage (a letter's cost, the tax in percent on what it carries
        /// and on cash on delivery).</summary>
        [Script("srv/mail/config")]
        private bool MailConfig(Call call)
        {
            AnswerXml(call.Context, new XElement("root", new XAttribute("money", Money(call.Login)),
                new XElement("config", new XAttribute("cost", LetterCost), new XAttribute("tax", LetterTax), new XAttribute("cod_tax", CodTax))));
            return true;
        }

        /// <summary>game.php?mode=xml&amp;flName=mail: the sender's nick, id and level, which sign a letter sent.</summary>
        [Script("game.php")]
        private bool MailVars(Call call)
        {
            if (call["flName"] != "mail") return false;
            XElement Param(string name, object value) => new XElement("param", new XElement("name", name), new XElement("value", value));
            AnswerXml(call.Context, new XElement("root", new XElement("mail", new XElement("fv", Param("nick", call.Login), Param("uid", Uid(call.Login)),
                Param("level", (string)LoadPlayer(call.Login).Root.Element("user_info")?.Element("level") ?? "1")))));
            return true;
        }

        /// <summary>srv/mail/list: the letters received.</summary>
        [Script("srv/mail/list")]
        private bool MailList(Call call)
        {
            AnswerItems(call, new XElement("root", new XAttribute("error", "0"), LoadMail(call.Login).Root.Element("inbox").Elements("mail").Select(m => Letter(m, "mail"))));
            return true;
        }

        /// <summary>srv/mail/get?id: a letter received, now read.</summary>
        [Script("srv/mail/get")]
        private bool MailGet(Call call)
        {
            var mail = LoadMail(call.Login);
            var letter = mail.Root.Element("inbox").Elements("mail").FirstOrDefault(m => (string)m.Attribute("id") == call["id"]);
            if (letter == null)
            {
                AnswerXml(call.Context, Answer("There is no such letter."));
                return true;
            }
            letter.SetAttributeValue("read", "1");
            SaveMail(call.Login, mail);
            AnswerItems(call, Letter(letter, "root"));
            return true;
        }

        /// <summary>srv/mail/sends_mail: mode=list the letters sent, mode=get_smail&amp;id one of them.</summary>
        [Script("srv/mail/sends_mail")]
        private bool MailSent(Call call)
        {
            var sent = LoadMail(call.Login).Root.Element("sent").Elements("send_mail");
            if (call["mode"] == "list")
                AnswerItems(call, new XElement("root", new XAttribute("error", "0"), sent.Select(m => Letter(m, "send_mail"))));
            else
            {
                var letter = sent.FirstOrDefault(m => (string)m.Attribute("id") == call["id"]);
                AnswerItems(call, letter == null ? Answer("There is no such letter.") : Letter(letter, "root"));
            }
            return true;
        }

        /// <summary>srv/mail/empty?id, srv/mail/empty_all?ids={..}: the letters' items and money go to the player (cash on
        /// delivery: once the player has paid its sender).</summary>
        [Script("srv/mail/empty")]
        [Script("srv/mail/empty_all")]
        private bool MailEmpty(Call call)
        {
            var error = "0";
            foreach (var id in call.Path == "srv/mail/empty" ? new List<string> { call["id"] } : Ids(call))
            {
                var mail = LoadMail(call.Login);
                var letter = mail.Root.Element("inbox").Elements("mail").FirstOrDefault(m => (string)m.Attribute("id") == id);
                if (letter == null || (string)letter.Attribute("attach") != "1") continue;
                var money = (long)letter.Attribute("money");
                if ((string)letter.Attribute("type") == "3")
                {
                    if (!Pay(call.Login, money))
                    {
                        error = NotEnoughMoney;
                        continue;
                    }
                    var sender = LoginOfNick(letter.Element("from").Value);
                    if (sender != null) Pay(sender, -money);
                }
                else Pay(call.Login, -money);
                var items = LoadItems(call.Login);
                foreach (var item in letter.Elements("item").ToList())
                {
                    Give(items, item, (int?)item.Attribute("amount") ?? 1);
                    item.Remove();
                }
                items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                letter.SetAttributeValue("attach", "0");
                letter.SetAttributeValue("money", "0");
                SaveMail(call.Login, mail);
            }
            AnswerXml(call.Context, Answer(error));
            return true;
        }

        /// <summary>srv/mail/retrieve?id: the letter goes back to its sender with what it holds.</summary>
        [Script("srv/mail/retrieve")]
        private bool MailRetrieve(Call call)
        {
            var mail = LoadMail(call.Login);
            var letter = mail.Root.Element("inbox").Elements("mail").FirstOrDefault(m => (string)m.Attribute("id") == call["id"]);
            var sender = letter == null ? null : LoginOfNick(letter.Element("from").Value);
            if (sender == null || (string)letter.Attribute("retrieve") == "1")
            {
                AnswerXml(call.Context, Answer("The letter cannot be returned."));
                return true;
            }
            letter.Remove();
            SaveMail(call.Login, mail);
            Deliver(sender, "inbox", "mail", letter, call.Login, "Returned: " + letter.Element("subject")?.Value, retrieve: true);
            AnswerXml(call.Context, Answer());
            return true;
        }

        /// <summary>srv/mail/delete?id, delete_all?ids={..} (letters received) and delete_sends?ids={..} (letters sent).</summary>
        [Script("srv/mail/delete")]
        [Script("srv/mail/delete_all")]
        [Script("srv/mail/delete_sends")]
        private bool MailDelete(Call call)
        {
            var mail = LoadMail(call.Login);
            var ids = call.Path == "srv/mail/delete" ? new List<string> { call["id"] } : Ids(call);
            var list = call.Path == "srv/mail/delete_sends" ? mail.Root.Element("sent").Elements("send_mail") : mail.Root.Element("inbox").Elements("mail");
            list.Where(m => ids.Contains((string)m.Attribute("id"))).Remove();
            SaveMail(call.Login, mail);
            AnswerXml(call.Context, Answer());
            return true;
        }

        /// <summary>
        /// srv/mail/send (nick, subject, message, cod, item_id and item_cnt, money, expected_tax, hash): the addressee must
        /// exist and the letter be signed by the sender's nick, id and level and the addressee; the sender pays the postage
        /// (and the money sent, unless cash on delivery), the items leave the backpack.
        /// </summary>
        [Script("srv/mail/send")]
        private bool MailSend(Call call)
        {
            var nick = call["nick"];
            var addressee = LoginOfNick(nick);
            var level = (string)LoadPlayer(call.Login).Root.Element("user_info")?.Element("level") ?? "1";
            var cod = call["cod"] == "1";
            var money = long.Parse(call["money"] ?? "0");
            var items = LoadItems(call.Login);
            var backpack = items.Root.Element("backpack");
            var ids = (call["item_id"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var counts = (call["item_cnt"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            var held = ids.Select(id => backpack.Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == id)).ToList();
            string error = null;
            if (addressee == null) error = $"There is no player named {nick}.";
            else if (call["hash"] != Md5(call.Login + Uid(call.Login) + level + nick)) error = "The letter is not signed.";
            else if (held.Where((item, i) => item == null || ((int?)item.Attribute("amount") ?? 1) < counts[i]).Any()) error = "There is no such item.";
            else if (!Pay(call.Login, long.Parse(call["expected_tax"] ?? "0") + (cod ? 0 : money))) error = NotEnoughMoney;
            if (error != null)
            {
                AnswerXml(call.Context, Answer(error));
                return true;
            }
            var letter = new XElement("mail", new XAttribute("type", cod ? "3" : "2"), new XAttribute("money", money), new XAttribute("clan_id", "0"),
                new XElement("subject", call["subject"]), new XElement("message", call["message"]));
            for (var i = 0; i < held.Count; i++)
            {
                var amount = (int?)held[i].Attribute("amount") ?? 1;
                letter.Add(new XElement(held[i]));
                letter.Elements("item").Last().SetAttributeValue("amount", counts[i]);
                letter.Elements("item").Last().SetAttributeValue("tab", null);
                if (amount == counts[i]) held[i].Remove();
                else held[i].SetAttributeValue("amount", amount - counts[i]);
            }
            items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
            Deliver(addressee, "inbox", "mail", letter, call.Login, null);
            Deliver(call.Login, "sent", "send_mail", letter, addressee, null);
            AnswerXml(call.Context, Answer());
            return true;
        }

        /// <summary>A copy of the letter put into a list of the account's mail, from (or, sent, to) the other player.</summary>
        private void Deliver(string login, string list, string name, XElement letter, string other, string subject, bool retrieve = false)
        {
            var mail = LoadMail(login);
            var id = mail.Root.Element("inbox").Elements().Concat(mail.Root.Element("sent").Elements()).Select(e => (long)e.Attribute("id")).DefaultIfEmpty().Max() + 1;
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var copy = new XElement(name, new XAttribute("id", id), new XAttribute("type", (string)letter.Attribute("type")),
                new XAttribute("ctime", now), new XAttribute("expire", now + 30 * 24 * 3600),
                new XAttribute("attach", letter.Elements("item").Any() || (long)letter.Attribute("money") > 0 ? "1" : "0"),
                new XAttribute("money", (string)letter.Attribute("money")), new XAttribute("read", list == "sent" ? "1" : "0"),
                new XAttribute("retrieve", retrieve ? "1" : "0"), new XAttribute("clan_id", "0"),
                new XElement("from", new XAttribute("uid", Uid(other)), new XAttribute("online", "1"),
                    new XAttribute("notebook", mail.Root.Element("notebook").Elements("note").Any(n => (string)n.Attribute("friend_nick") == other) ? "1" : "0"), other),
                new XElement("subject", subject ?? letter.Element("subject")?.Value), letter.Element("message"), letter.Elements("item"));
            mail.Root.Element(list).Add(copy);
            SaveMail(login, mail);
        }

        /// <summary>srv/mail/notebook: mode=list the name book (each friend's clan and rank from the player data), add_note
        /// (friend_nick, an account's) and del_note (friend_id).</summary>
        [Script("srv/mail/notebook")]
        private bool MailNotebook(Call call)
        {
            var mail = LoadMail(call.Login);
            var notebook = mail.Root.Element("notebook");
            switch (call["mode"])
            {
                case "list":
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), notebook.Elements("note").Select(note =>
                    {
                        var info = LoadPlayer((string)note.Attribute("friend_nick")).Root.Element("user_info");
                        return new XElement("note", note.Attributes(), new XAttribute("friend_clan", (string)info?.Element("clan") ?? ""),
                            new XAttribute("friend_clan_icon", (string)info?.Element("clan_icon") ?? ""), new XAttribute("friend_rank_title", (string)info?.Element("rank") ?? ""),
                            new XAttribute("friend_rank_icon", (string)info?.Element("rank_icon") ?? ""));
                    })));
                    return true;
                case "add_note":
                    var friend = LoginOfNick(call["friend_nick"]);
                    if (friend == null || notebook.Elements("note").Any(n => (string)n.Attribute("friend_nick") == friend))
                    {
                        AnswerXml(call.Context, Answer(friend == null ? $"There is no player named {call["friend_nick"]}." : $"{friend} is in the name book already."));
                        return true;
                    }
                    notebook.Add(new XElement("note", new XAttribute("id", notebook.Elements("note").Select(n => (int)n.Attribute("id")).DefaultIfEmpty().Max() + 1),
                        new XAttribute("friend_id", Uid(friend)), new XAttribute("friend_nick", friend)));
                    break;
                case "del_note":
                    notebook.Elements("note").Where(n => (string)n.Attribute("friend_id") == call["friend_id"]).Remove();
                    break;
                default:
                    return false;
            }
            SaveMail(call.Login, mail);
            AnswerXml(call.Context, Answer());
            return true;
        }
    }
}
