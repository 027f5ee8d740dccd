// The game server stand-in's slots and daily bonuses (part 004's slots, see Server.cs): xml/slotsxml.php from
// data/slots/slots.xml, each player's free spins, spins done and bonus day in slots/<login>.xml.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string SlotsPath(string file) => Path.Combine(DataDir, "slots", file + ".xml");

        /// <summary>
        /// xml/slotsxml.php: t=slots the machine with the player's free spins, t=combo the winning combinations, t=bonus the
        /// daily bonus at the player's day, t=roll&amp;mult= a spin of that button: free while the player has free spins,
        /// else paid in crystals (not enough answers an error); its outcome is the machine's next, and a winning combination
        /// pays its prize (the jackpot starts again from the last paid spins' share).
        /// </summary>
        [Script("xml/slotsxml.php")]
        private bool SlotsXml(Call call)
        {
            var machine = XDocument.Load(SlotsPath("slots"));
            var slots = machine.Root;
            var player = File.Exists(SlotsPath(call.Login)) ? XDocument.Load(SlotsPath(call.Login))
                : new XDocument(new XElement("slots", new XAttribute("free_count", (string)slots.Attribute("free")), new XAttribute("rolls", 0)));
            var free = (int)player.Root.Attribute("free_count");
            XElement Combo(string chips, XElement prize) => new XElement("combo",
                chips.Split(',').Select(id => new XElement("chip", slots.Elements("chip").First(c => (string)c.Attribute("id") == id).Attributes())), prize);
            switch (call["t"])
            {
                case "slots":
                    AnswerXml(call.Context, new XElement("root", slots.Attributes().Where(a => a.Name.LocalName.StartsWith("old_") || a.Name == "jackpot"),
                        new XAttribute("free_count", free), new XAttribute("time_to_free", free > 0 ? "0" : (string)slots.Attribute("time_to_free")),
                        new XElement("buttons", slots.Elements("button")), new XElement("chips", slots.Elements("chip"))));
                    return true;
                case "combo":
                    var combos = slots.Element("combos");
                    AnswerXml(call.Context, new XElement("root", new XElement("description", (string)combos.Attribute("description")),
                        new XElement("combos", combos.Elements("combo").Select(c => Combo((string)c.Attribute("chips"), c.Element("prize"))))));
                    return true;
                case "bonus":
                    var bonus = slots.Element("bonus");
                    AnswerXml(call.Context, new XElement("root", new XElement("title", (string)bonus.Attribute("title")), new XElement("text", (string)bonus.Attribute("text")),
                        new XElement("bottom", (string)bonus.Attribute("bottom")),
                        new XElement("days", new XAttribute("current", (string)player.Root.Attribute("bonus_day") ?? (string)bonus.Attribute("day")), bonus.Elements("day"))));
                    return true;
                case "roll":
                    var button = slots.Elements("button").FirstOrDefault(b => (string)b.Attribute("mult") == call["mult"]);
                    var price = (decimal?)button?.Attribute("price") ?? 0;
                    string error = null;
                    if (button == null) error = "There is no such spin.";
                    else if (price == 0 && free == 0) error = "You have no free spins left.";
                    else if (price > 0 && !Pay(call.Login, price / 100, "user_money_real")) error = NotEnoughMoney;
                    if (error != null)
                    {
                        AnswerXml(call.Context, new XElement("root", new XAttribute("error", error)));
                        return true;
                    }
                    var rolls = (int)player.Root.Attribute("rolls");
                    var outcomes = slots.Elements("roll").ToList();
                    var chips = (string)outcomes[rolls % outcomes.Count].Attribute("chips");
                    var prize = new XElement(slots.Element("combos").Elements("combo").FirstOrDefault(c => (string)c.Attribute("chips") == chips)?.Element("prize") ?? new XElement("prize"));
                    var jackpot = (long)slots.Attribute("jackpot") + (long)price / 10;
                    if (prize.Element("jackpot") != null)
                    {
                        prize.Element("jackpot").SetAttributeValue("count", jackpot);
                        Pay(call.Login, -jackpot / 100m, "user_money_real");
                        slots.SetAttributeValue("old_jackpot", jackpot);
                        slots.SetAttributeValue("old_nick", call.Login);
                        slots.SetAttributeValue("old_uid", ReadAccounts().First(a => a.login == call.Login).uid);
                        slots.SetAttributeValue("old_date", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                        jackpot = 0;
                    }
                    Pay(call.Login, -((decimal?)prize.Element("money")?.Element("money")?.Attribute("count") ?? 0));
                    Pay(call.Login, -((decimal?)prize.Element("money")?.Element("money_real")?.Attribute("count") ?? 0) / 100, "user_money_real");
                    slots.SetAttributeValue("jackpot", jackpot);
                    machine.Save(SlotsPath("slots"));
                    player.Root.SetAttributeValue("free_count", price == 0 ? free - 1 : free);
                    player.Root.SetAttributeValue("rolls", rolls + 1);
                    player.Save(SlotsPath(call.Login));
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("jackpot", jackpot),
                        new XElement("result", Combo(chips, null), prize)));
                    return true;
            }
            return false;
        }
    }
}
