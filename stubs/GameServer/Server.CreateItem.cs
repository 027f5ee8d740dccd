// The game server stand-in's item creation in the smithy (part 004's Smithy/Creating, see Server.cs):
// xml/create_item.php from data/createitem/config.xml; a made item goes to the backpack of items/<login>.xml.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/create_item.php: mode=start (the slots and levels), get_items&amp;slot_id (the backpack's items of that
        /// kind), check_title, stats (a slot's stats, pictures and price at a level), rune (the price with runes: twice
        /// fprice) and save (the item made: a title without a banned word, the price in crystals taken; with uitem the
        /// backpack's item is remade).
        /// </summary>
        [Script("xml/create_item.php")]
        private bool CreateItem(Call call)
        {
            var config = XDocument.Load(Path.Combine(DataDir, "createitem", "config.xml")).Root;
            var slot = config.Elements("slot").FirstOrDefault(s => (string)s.Attribute("val") == (call["slot"] ?? call["slot_id"]));
            var level = config.Elements("level").FirstOrDefault(l => (string)l.Attribute("val") == call["level"]);
            var price = slot?.Elements("price").FirstOrDefault(p => (string)p.Attribute("level") == call["level"]);
            bool Banned(string text) => ((string)config.Attribute("banned")).Split(',').Any(word => (text ?? "").Contains(word, System.StringComparison.OrdinalIgnoreCase));
            var items = LoadItems(call.Login);
            switch (call["mode"])
            {
                case "start":
                    AnswerXml(call.Context, new XElement("root", new XAttribute("type", call["mode_type"] ?? "1"), new XElement("vipart", (string)config.Attribute("vipart")),
                        config.Elements("slot").Select(s => new XElement("slot", s.Attributes("val"), s.Attributes("title"))), config.Elements("level")));
                    return true;
                case "get_items":
                    AnswerXml(call.Context, new XElement("items", items.Root.Element("backpack").Elements("item")
                        .Where(i => slot != null && (string)i.Element("type") == (string)slot.Attribute("title"))));
                    return true;
                case "check_title":
                    AnswerXml(call.Context, Error(Banned(call["title"]) || Banned(call["description"]) ? "The title is not allowed." : "0"));
                    return true;
                case "stats":
                    AnswerXml(call.Context, slot == null || price == null ? Error("There is no such item to make.")
                        : new XElement("root", new XAttribute("error", "0"), slot.Attributes("max_effect"), new XElement("stats", slot.Elements("stat")),
                            slot.Elements("picture"), new XElement("title", new XAttribute("val", (string)slot.Attribute("title"))),
                            new XElement("price", (string)price.Attribute("price")), new XElement("price_orig", (string)price.Attribute("price_orig")),
                            new XElement("need_rune", "0")));
                    return true;
                case "rune":
                    AnswerXml(call.Context, new XElement("root", new XElement("price",
                        ((int)System.Math.Ceiling(2 * decimal.Parse(call["fprice"] ?? "0", CultureInfo.InvariantCulture))).ToString())));
                    return true;
                case "save":
                    var remade = items.Root.Element("backpack").Elements("item").FirstOrDefault(i => (string)i.Attribute("id") == call["uitem"]);
                    var picture = slot?.Elements("picture").FirstOrDefault(p => (string)p.Attribute("val") == call["pic"]);
                    string error = null;
                    if (slot == null || price == null || level == null || picture == null || call["uitem"] != null && remade == null) error = "There is no such item to make.";
                    else if (Banned(call["title"]) || Banned(call["description"])) error = "The title is not allowed.";
                    else if (!Pay(call.Login, (decimal)price.Attribute("price"), "user_money_real")) error = NotEnoughMoney;
                    if (error != null)
                    {
                        AnswerXml(call.Context, Error(error));
                        return true;
                    }
                    remade?.Remove();
                    var id = items.Root.Descendants("item").Select(i => (long?)i.Attribute("id") ?? 0).DefaultIfEmpty(100).Max() + 1;
                    var made = new XElement("item", new XAttribute("id", id), new XAttribute("tab", "backpack"), new XAttribute("art_id", "9" + id),
                        new XAttribute("amount", 1), new XAttribute("obj_type", 3), new XAttribute("level", (string)level.Attribute("level")),
                        new XAttribute("img_unity", (string)picture.Attribute("img_unity")), new XAttribute("chrs", call["new_chrs"] ?? ""),
                        new XElement("title", call["title"] ?? (string)slot.Attribute("title")), new XElement("type", (string)slot.Attribute("title")),
                        new XElement("body", call["description"] ?? ""), new XElement("sid", "%SID%"), new XElement("actions", new XAttribute("add_actions", "dress,drop")));
                    items.Root.Element("backpack").Add(made);
                    items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), made));
                    return true;
            }
            return false;
        }
    }
}
