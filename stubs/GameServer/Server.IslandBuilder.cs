// The game server stand-in's island builder (see Server.cs): the buildings, the contributors and the resources one may
// give from data/island/island.xml; a gift takes the resources from the player's backpack and adds their worth to the
// player's rating and to the clan's income.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// xml/island_build.php: mode=info the buildings and their levels; mode=raiting the contributors, each with its
        /// place, and the player's own row; mode=res the resources with how many the player holds and the incomes;
        /// mode=build&amp;sub_mode=res_build&amp;res_id=&amp;res_art_id=&amp;res_count= gives them (the error when the player holds fewer).
        /// </summary>
        [Script("xml/island_build.php")]
        private bool IslandBuilder(Call call)
        {
            var path = Path.Combine(DataDir, "island", "island.xml");
            var island = XDocument.Load(path);
            var root = island.Root;
            var users = root.Element("rating").Elements("user").OrderByDescending(u => (int)u.Attribute("full_value"))
                .Select((u, i) => new XElement(u.Name, u.Attributes(), new XAttribute("place", i + 1))).ToList();
            var own = users.FirstOrDefault(u => (string)u.Attribute("nick") == call.Login);
            var items = LoadItems(call.Login);
            switch (call["mode"])
            {
                case "info":
                    AnswerXml(call.Context, new XElement("root", root.Element("info").Elements()));
                    return true;
                case "raiting":
                    AnswerXml(call.Context, new XElement("root", users,
                        new XElement("personal", own?.Attributes() ?? new[] { new XAttribute("nick", call.Login), new XAttribute("place", 0) })));
                    return true;
                case "res":
                    AnswerXml(call.Context, new XElement("root", new XAttribute("res_user_income", (string)own?.Attribute("full_value") ?? "0"),
                        new XAttribute("res_clan_income", (string)root.Attribute("res_clan_income")),
                        root.Element("resources").Elements("res").Select(res => new XElement("res", new XAttribute("id", (string)res.Attribute("id")),
                            new XAttribute("art_id", (string)res.Attribute("art_id")), new XAttribute("amount", Holding(items, (string)res.Attribute("art_id")))))));
                    return true;
                case "build" when call["sub_mode"] == "res_build":
                    var given = root.Element("resources").Elements("res").FirstOrDefault(r => (string)r.Attribute("id") == call["res_id"]);
                    int.TryParse(call["res_count"], out var count);
                    if (given == null || (string)given.Attribute("art_id") != call["res_art_id"] || count < 1 || Holding(items, call["res_art_id"]) < count)
                    {
                        AnswerError(call, "You do not have so many of this resource.");
                        return true;
                    }
                    Take(items, call["res_art_id"], count);
                    items.Save(ItemsPath(call.Login), SaveOptions.DisableFormatting);
                    var worth = count * (int)given.Attribute("value");
                    var row = root.Element("rating").Elements("user").FirstOrDefault(u => (string)u.Attribute("nick") == call.Login);
                    if (row == null) root.Element("rating").Add(row = new XElement("user", new XAttribute("nick", call.Login),
                        new XAttribute("month_value", 0), new XAttribute("full_value", 0), new XAttribute("in_clan", 1)));
                    foreach (var value in new[] { "month_value", "full_value" }) row.SetAttributeValue(value, (int)row.Attribute(value) + worth);
                    root.SetAttributeValue("res_clan_income", (int)root.Attribute("res_clan_income") + worth);
                    island.Save(path);
                    AnswerError(call, "0");
                    return true;
            }
            return false;
        }
    }
}
