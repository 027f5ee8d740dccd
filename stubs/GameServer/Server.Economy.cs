// The game server stand-in's buildings (see Server.cs): the params a building adds to the main data while the player is
// in it (data/buildings/<state>.xml), and the player's money (<user_info> of players/<login>.xml), which the economy
// screens' actions spend.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>The main data with the params of the building the player is in (its file's fv params win).</summary>
        private XElement WithBuildingParams(XElement main)
        {
            var path = Path.Combine(DataDir, "buildings", Path.GetFileName((string)main.Attribute("state") ?? "") + ".xml");
            var fv = main.Element("left_frame")?.Element("fv");
            if (!File.Exists(path) || fv == null) return main;
            foreach (var param in XDocument.Load(path).Root.Elements("param"))
            {
                fv.Elements("param").Where(p => (string)p.Element("name") == (string)param.Element("name")).Remove();
                fv.Add(param);
            }
            return main;
        }

        /// <summary>The player's money in that currency (user_money in copper, user_money_real in crystals, user_money_teeth).</summary>
        private decimal Money(string login, string currency = "user_money") =>
            decimal.Parse((string)LoadPlayer(login).Root.Element("user_info")?.Element(currency) ?? "0", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Takes the amount from the player's money; false, and nothing taken, when the player has less.</summary>
        private bool Pay(string login, decimal amount, string currency = "user_money")
        {
            var player = LoadPlayer(login);
            var money = Money(login, currency);
            if (amount > money) return false;
            player.Root.Element("user_info").SetElementValue(currency, (money - amount).ToString(System.Globalization.CultureInfo.InvariantCulture));
            player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
            return true;
        }

        private const string NotEnoughMoney = "You do not have enough money.";

        /// <summary>How many of that articule the backpack holds.</summary>
        private static int Holding(XDocument items, string articule) => items.Root.Element("backpack").Elements("item")
            .Where(item => (string)item.Attribute("art_id") == articule).Sum(item => (int?)item.Attribute("amount") ?? 1);

        /// <summary>Puts so many of the item into the backpack: onto the stack of its articule, else as a new item.</summary>
        private static void Give(XDocument items, XElement item, int amount)
        {
            var backpack = items.Root.Element("backpack");
            var stack = backpack.Elements("item").FirstOrDefault(i => (string)i.Attribute("art_id") == (string)item.Attribute("art_id"));
            if (stack != null)
            {
                stack.SetAttributeValue("amount", ((int?)stack.Attribute("amount") ?? 1) + amount);
                return;
            }
            var id = items.Root.Descendants("item").Select(i => (long?)i.Attribute("id") ?? 0).DefaultIfEmpty(100).Max() + 1;
            var given = new XElement("item", new XAttribute("id", id), new XAttribute("tab", "backpack"), item.Attributes()
                .Where(a => !new[] { "id", "shop_item_id", "cost", "cost_org", "cost_real", "cost_real_org", "cost_teeth", "cost_teeth_org", "amount" }.Contains(a.Name.LocalName)),
                new XAttribute("amount", amount), item.Elements().Where(e => e.Name != "sid"), new XElement("sid", "%SID%"));
            backpack.Add(given);
        }

        /// <summary>Takes so many of that articule from the backpack's stacks (the caller checked it holds them).</summary>
        private static void Take(XDocument items, string articule, int amount)
        {
            foreach (var stack in items.Root.Element("backpack").Elements("item").Where(i => (string)i.Attribute("art_id") == articule).ToList())
            {
                var held = (int?)stack.Attribute("amount") ?? 1;
                var taken = System.Math.Min(held, amount);
                if (taken == held) stack.Remove();
                else stack.SetAttributeValue("amount", held - taken);
                amount -= taken;
            }
        }
    }
}
