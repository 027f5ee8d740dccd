// The game server stand-in's item scripts (see Server.cs): the backpack, the paperdoll and the action forms' item lists
// from the account's items/<login>.xml, the item actions that change it, and from items/articles.xml the items by
// articule, the cooldown groups and the set and bonus pages.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string ItemsPath(string login) => Path.Combine(DataDir, "items", login + ".xml");

        /// <summary>The account's items; an account without a file has an empty backpack and paperdoll.</summary>
        private XDocument LoadItems(string login) => File.Exists(ItemsPath(login))
            ? XDocument.Load(ItemsPath(login), LoadOptions.PreserveWhitespace)
            : new XDocument(new XElement("items", new XAttribute("capacity", "0"), new XElement("backpack"), new XElement("paperdoll")));

        private XElement LoadArticles() => XDocument.Load(Path.Combine(DataDir, "items", "articles.xml")).Root;

        private static IEnumerable<XElement> AllItems(XDocument items) =>
            items.Root.Element("backpack").Elements("item").Concat(items.Root.Element("paperdoll").Elements("item"));

        private static string Sid(Call call) => call.Context.Request.Cookies["sid"]?.Value;

        /// <summary>Items as the client reads them: %SID% becomes the caller's session.</summary>
        private void AnswerItems(Call call, XElement root) => AnswerXml(call.Context, XElement.Parse(root.ToString().Replace("%SID%", Sid(call))));

        private void AnswerAction(Call call, string error, string text = null) =>
            AnswerXml(call.Context, new XElement("action", new XAttribute("error", error), text == null ? null : new XAttribute("text", text)));

        /// <summary>xml/persxml.php?mode=backpack_matrix: the backpack's items in brief, grouped by tab, with its capacity.</summary>
        [Script("xml/persxml.php")]
        private bool Backpack(Call call)
        {
            if (call["mode"] != "backpack_matrix") return false;
            var items = LoadItems(call.Login).Root;
            var brief = new[] { "id", "color", "art_id", "amount", "expire" };
            AnswerXml(call.Context, new XElement("root", new XAttribute("capacity", (string)items.Attribute("capacity")),
                items.Element("backpack").Elements("item").GroupBy(item => (string)item.Attribute("tab")).Select(tab =>
                    new XElement("items", new XAttribute("name", tab.Key), tab.Select(item => new XElement("item",
                        item.Attributes().Where(a => brief.Contains(a.Name.LocalName)), new XAttribute("title", (string)item.Element("title"))))))));
            return true;
        }

        /// <summary>xml/persxml.php?v=3: the items on the player.</summary>
        [Script("xml/persxml.php")]
        private bool Paperdoll(Call call)
        {
            if (call["v"] != "3" || call["mode"] != null) return false;
            AnswerItems(call, new XElement("root", new XElement("items", LoadItems(call.Login).Root.Element("paperdoll").Elements("item"))));
            return true;
        }

        /// <summary>
        /// srv/user/bpxml: itemids= the full data of those items; mode=itemid&amp;itemid= one item; mode=save_sort the order
        /// of a backpack tab (sort_mode) as the posted ids give it; any other mode the items whose bpmodes name it.
        /// </summary>
        [Script("srv/user/bpxml")]
        private bool ItemLists(Call call)
        {
            var items = LoadItems(call.Login);
            var mode = call["mode"];
            if (mode == "timeitems") return false; // the temporary effects (Server.Promotions.cs)
            if (mode == "save_sort")
            {
                var backpack = items.Root.Element("backpack");
                var all = backpack.Elements("item").ToList();
                var ids = call["sort"].Split(',').ToList();
                var tab = all.Where(item => (string)item.Attribute("tab") == call["sort_mode"]).ToList();
                var sorted = new Queue<XElement>(tab.OrderBy(item => ids.IndexOf((string)item.Attribute("id")) is var i && i < 0 ? int.MaxValue : i));
                backpack.ReplaceNodes(all.Select(item => tab.Contains(item) ? sorted.Dequeue() : item));
                items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
                return true;
            }
            IEnumerable<XElement> found;
            if (call["itemids"] != null)
                found = AllItems(items).Where(item => call["itemids"].Split(',').Contains((string)item.Attribute("id")));
            else if (mode == "itemid")
                found = AllItems(items).Where(item => (string)item.Attribute("id") == call["itemid"]);
            else
            {
                var list = call["typerequest"] == null ? mode : mode + ":" + call["typerequest"];
                found = AllItems(items).Where(item => ((string)item.Attribute("bpmodes") ?? "").Split(' ').Contains(list));
            }
            AnswerItems(call, new XElement("root", found));
            return true;
        }

        /// <summary>
        /// action.php, the item actions (dress, undress, drop, and the custom actions its item lists): dress and undress
        /// (signed with the action, the item and the session) move the item between backpack and paperdoll; drop takes
        /// the amount away; giftme gives the item to the player named (a param[nick] must name an account); any other
        /// action uses up one of its item.
        /// </summary>
        [Script("action.php")]
        private bool ItemAction(Call call)
        {
            var acode = call["acode"];
            var items = LoadItems(call.Login);
            var item = AllItems(items).FirstOrDefault(i => (string)i.Attribute("id") == call["obj_id"]);
            if (!new[] { "dress", "undress", "drop" }.Contains(acode) && item?.Element("actions")?.Elements("action").Any(a => (string)a.Attribute("acode") == acode) != true)
                return false;
            var nick = call["param[nick]"];
            if (item == null)
            {
                AnswerAction(call, "There is no such item.");
                return true;
            }
            if ((acode == "dress" || acode == "undress") && call["hash"] != Md5(Md5(acode) + Md5(call["obj_id"]) + call["obj_type"] + Md5(Sid(call))))
            {
                AnswerAction(call, "The request is not signed.");
                return true;
            }
            if (nick != null && ReadAccounts().All(account => account.login != nick))
            {
                AnswerAction(call, $"There is no player named {nick}.");
                return true;
            }
            switch (acode)
            {
                case "dress":
                    item.Remove();
                    item.SetAttributeValue("slot_num", ((string)item.Attribute("slots") ?? "0").Split(',')[0]);
                    item.Element("actions")?.SetAttributeValue("add_actions", "undress");
                    items.Root.Element("paperdoll").Add(item);
                    break;
                case "undress":
                    item.Remove();
                    item.SetAttributeValue("slot_num", null);
                    item.Element("actions")?.SetAttributeValue("add_actions", "dress,drop");
                    items.Root.Element("backpack").Add(item);
                    break;
                case "drop":
                    UseUp(item, int.Parse(call["amount"] ?? "1"));
                    break;
                case "giftme":
                    item.Remove();
                    break;
                default:
                    UseUp(item, 1);
                    break;
            }
            items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
            AnswerAction(call, "0", acode == "dress" || acode == "undress" || acode == "drop" ? null : $"{(string)item.Element("title")}: done.");
            return true;
        }

        /// <summary>xml/decors.php?mode=drop: throws the present (gift_id) away.</summary>
        [Script("xml/decors.php")]
        private bool DropGift(Call call)
        {
            if (call["mode"] != "drop") return false;
            var items = LoadItems(call.Login);
            AllItems(items).FirstOrDefault(item => (string)item.Attribute("id") == call["gift_id"])?.Remove();
            items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }

        /// <summary>xml/artxml.php: the items of the articule ids posted as art_arr.</summary>
        [Script("xml/artxml.php")]
        private bool Articles(Call call)
        {
            var ids = call["art_arr"].Split(',');
            AnswerXml(call.Context, new XElement("root", LoadArticles().Elements("item").Where(item => ids.Contains((string)item.Attribute("art_id")))));
            return true;
        }

        /// <summary>xml/cldwnxml.php?id=: a cooldown group's title and the articules that share it.</summary>
        [Script("xml/cldwnxml.php")]
        private bool CooldownGroup(Call call)
        {
            AnswerXml(call.Context, LoadArticles().Element("cooldowns").Elements("root").First(group => (string)group.Attribute("id") == call["id"]));
            return true;
        }

        /// <summary>info/bsinfo.php?id= and info/bonuschrsinfo.php?id=: the page of an item set or of a bonus, opened in the browser.</summary>
        [Script("info/bsinfo.php", SignedIn = false)]
        [Script("info/bonuschrsinfo.php", SignedIn = false)]
        private bool InfoPage(Call call)
        {
            var list = LoadArticles().Element(call.Path == "info/bsinfo.php" ? "sets" : "bonuses");
            var text = (string)list.Elements().FirstOrDefault(e => (string)e.Attribute("id") == call["id"]) ?? "Not found.";
            Answer(call.Context, 200, "text/html; charset=utf-8", $"<html><body><p>{System.Net.WebUtility.HtmlEncode(text)}</p></body></html>");
            return true;
        }

        private static void UseUp(XElement item, int amount)
        {
            var left = (int)item.Attribute("amount") - amount;
            if (left > 0) item.SetAttributeValue("amount", left);
            else item.Remove();
        }

        private static string Md5(string text) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text ?? "")).Select(b => b.ToString("x2")));
    }
}
