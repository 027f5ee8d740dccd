// The game server stand-in's smithy scripts (see Server.cs): crafting from the recipes of data/smithy/recipes.xml with
// the player's professions, favourites and crafts of data/smithy/<login>.xml (an account without one starts from
// data/smithy/default.xml), and drilling the backpack's items (data/items/<login>.xml) with its drills.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string SmithyPath(string login) => Path.Combine(DataDir, "smithy", login + ".xml");

        private XDocument LoadSmithy(string login) =>
            XDocument.Load(File.Exists(SmithyPath(login)) ? SmithyPath(login) : Path.Combine(DataDir, "smithy", "default.xml"));

        private XElement Recipes() => XDocument.Load(Path.Combine(DataDir, "smithy", "recipes.xml")).Root;

        /// <summary>A recipe's resources: (articule, how many) per "articule,amount;..." of its req.</summary>
        private static IEnumerable<(string articule, int amount)> Resources(XElement recipe) => ((string)recipe.Attribute("req")).Split(';')
            .Select(part => part.Split(',')).Select(part => (part[0], int.Parse(part[1])));

        /// <summary>Puts the items each craft has made by now into the backpack, and drops the crafts that are done.</summary>
        private void Finish(XDocument smithy, XDocument items)
        {
            foreach (var craft in smithy.Root.Elements("craft").ToList())
            {
                var recipe = Recipes().Elements("recipe").First(r => (string)r.Attribute("id") == (string)craft.Attribute("recipe"));
                var cooldown = (int)recipe.Attribute("cooldown");
                var made = (int)Math.Min((int)craft.Attribute("count"), Math.Max(0, (Now - (long)craft.Attribute("start")) / cooldown));
                if (made == 0) continue;
                Give(items, ResultOf(recipe), made * (int)recipe.Attribute("result_amount"));
                craft.SetAttributeValue("count", (int)craft.Attribute("count") - made);
                craft.SetAttributeValue("start", (long)craft.Attribute("start") + made * cooldown);
                if ((int)craft.Attribute("count") == 0) craft.Remove();
            }
        }

        /// <summary>The item of that articule (the inventory's data/items/articles.xml).</summary>
        private XElement Article(string articule) => XDocument.Load(Path.Combine(DataDir, "items", "articles.xml")).Root.Elements("item")
            .First(item => (string)item.Attribute("art_id") == articule);

        private XElement ResultOf(XElement recipe) => Article((string)recipe.Attribute("result_id"));

        /// <summary>
        /// xml/craft.php: mode=recipes (the recipes of the player's professions, with the player's resources, favourites and
        /// crafts, and the professions), mode=favorite&amp;recipe_id=&amp;state=, mode=start&amp;recipe_id=&amp;count= (takes
        /// the resources; the craft follows the ones going on), mode=stop&amp;recipe_id= (gives back the resources of what is
        /// not made yet), mode=instant&amp;recipe_id= (makes the rest at once for the recipe's art_price items: art_price_cnt
        /// each, divided by divCraft), mode=drop_prof (prof_id, a real profession).
        /// </summary>
        [Script("xml/craft.php")]
        private bool Craft(Call call)
        {
            var smithy = LoadSmithy(call.Login);
            var items = LoadItems(call.Login);
            Finish(smithy, items);
            var recipe = Recipes().Elements("recipe").FirstOrDefault(r => (string)r.Attribute("id") == call["recipe_id"]);
            var craft = smithy.Root.Elements("craft").FirstOrDefault(c => (string)c.Attribute("recipe") == call["recipe_id"]);
            string error = "0";
            switch (call["mode"])
            {
                case "recipes":
                    AnswerXml(call.Context, RecipesOf(smithy, items));
                    Save(smithy, items, call.Login);
                    return true;
                case "favorite":
                    smithy.Root.Elements("favorite").Where(f => (string)f.Attribute("recipe") == call["recipe_id"]).Remove();
                    if (call["state"] == "1") smithy.Root.Add(new XElement("favorite", new XAttribute("recipe", call["recipe_id"])));
                    break;
                case "start":
                    int.TryParse(call["count"], out var count);
                    var profession = smithy.Root.Elements("prof").FirstOrDefault(p => (string)p.Attribute("id") == (string)recipe?.Attribute("prof_id"));
                    if (recipe == null || profession == null || count < 1)
                        error = "There is no such recipe.";
                    else if ((int)profession.Attribute("value") < (int)recipe.Attribute("required_mastery"))
                        error = "Your mastery is too low.";
                    else if (craft != null)
                        error = "This recipe is being made already.";
                    else if (Resources(recipe).Any(r => Holding(items, r.articule) < r.amount * count))
                        error = "You do not have the resources.";
                    else
                    {
                        foreach (var (articule, amount) in Resources(recipe)) Take(items, articule, amount * count);
                        var start = smithy.Root.Elements("craft").Select(c => (long)c.Attribute("start") + (int)c.Attribute("count") * Cooldown(c)).DefaultIfEmpty(Now).Max();
                        smithy.Root.Add(new XElement("craft", new XAttribute("recipe", call["recipe_id"]), new XAttribute("start", Math.Max(start, Now)), new XAttribute("count", count)));
                    }
                    break;
                case "stop":
                    if (craft == null)
                        error = "Nothing is being made.";
                    else
                    {
                        foreach (var (articule, amount) in Resources(recipe))
                            Give(items, Article(articule), amount * (int)craft.Attribute("count"));
                        craft.Remove();
                    }
                    break;
                case "instant":
                    var price = craft == null ? 0 : (int)Math.Ceiling(Math.Ceiling((decimal)(int)recipe.Attribute("art_price_cnt") * (int)craft.Attribute("count"))
                        / (decimal)(float)recipe.Attribute("divCraft"));
                    if (craft == null)
                        error = "Nothing is being made.";
                    else if (Holding(items, (string)recipe.Attribute("art_price")) < price)
                        error = "You do not have enough forge tokens.";
                    else
                    {
                        Take(items, (string)recipe.Attribute("art_price"), price);
                        Give(items, ResultOf(recipe), (int)craft.Attribute("count") * (int)recipe.Attribute("result_amount"));
                        craft.Remove();
                    }
                    break;
                case "drop_prof":
                    var dropped = smithy.Root.Elements("prof").FirstOrDefault(p => (string)p.Attribute("id") == call["prof_id"]);
                    if (dropped == null || (int?)dropped.Attribute("is_real") != 1)
                        error = "You cannot drop this profession.";
                    else
                        dropped.Remove();
                    break;
                default:
                    return false;
            }
            if (error == "0") Save(smithy, items, call.Login);
            AnswerError(call, error);
            return true;
        }

        private int Cooldown(XElement craft) =>
            (int)Recipes().Elements("recipe").First(r => (string)r.Attribute("id") == (string)craft.Attribute("recipe")).Attribute("cooldown");

        private void Save(XDocument smithy, XDocument items, string login)
        {
            smithy.Save(SmithyPath(login));
            items.Save(ItemsPath(login), SaveOptions.DisableFormatting);
        }

        /// <summary>The recipes list as the client reads it: the recipes of the player's professions, the professions, the multipliers.</summary>
        private XElement RecipesOf(XDocument smithy, XDocument items)
        {
            var professions = smithy.Root.Elements("prof").ToList();
            var catalogue = Recipes();
            var recipes = catalogue.Elements("recipe").Where(r => professions.Any(p => (string)p.Attribute("id") == (string)r.Attribute("prof_id"))).Select(recipe =>
            {
                var mastery = (int)professions.First(p => (string)p.Attribute("id") == (string)recipe.Attribute("prof_id")).Attribute("value");
                var craft = smithy.Root.Elements("craft").FirstOrDefault(c => (string)c.Attribute("recipe") == (string)recipe.Attribute("id"));
                var answer = new XElement("recipe", recipe.Attributes().Where(a => a.Name != "req"), recipe.Elements(),
                    new XAttribute("req", string.Join(";", Resources(recipe).Select(r => $"{r.articule},{r.amount},{Holding(items, r.articule)}"))),
                    new XAttribute("avail", mastery >= (int)recipe.Attribute("required_mastery")),
                    new XAttribute("avail_ingr", Resources(recipe).All(r => Holding(items, r.articule) >= r.amount)),
                    new XAttribute("favorite", smithy.Root.Elements("favorite").Any(f => (string)f.Attribute("recipe") == (string)recipe.Attribute("id"))),
                    new XAttribute("crafting", craft != null && (long)craft.Attribute("start") <= Now));
                if (craft != null)
                {
                    var start = (long)craft.Attribute("start");
                    var cooldown = (int)recipe.Attribute("cooldown");
                    answer.Add(new XAttribute("starttime", start), new XAttribute("endtime", start + cooldown),
                        new XAttribute("endfulltime", start + cooldown * (int)craft.Attribute("count")), craft.Attribute("count") is { } c ? new XAttribute("countcraft", c.Value) : null);
                }
                return answer;
            });
            return new XElement("root", new XAttribute("error", "0"), new XAttribute("timeRcp", "0"), new XAttribute("allowClanCraft", "false"),
                new XAttribute("currentTime", Now), new XElement("recipes", recipes),
                new XElement("profs", professions.Select(p =>
                {
                    var known = catalogue.Elements("prof").First(k => (string)k.Attribute("id") == (string)p.Attribute("id"));
                    return new XElement("prof", p.Attributes(), known.Attributes().Where(a => a.Name != "id"), new XAttribute("clanProf", "0"), known.Elements());
                })),
                new XElement("mults", new XAttribute("multcraft", "1"), new XAttribute("multcraftqueue", "5"), new XAttribute("divcraft", "1")));
        }

        /// <summary>
        /// xml/drill.php: mode=list (the backpack's items with slots to drill, the backpack's drills, each drill colour's
        /// picture, the colours the player knows, the rest left after drilling), mode=drill (item_id and drills[0..]: drills of
        /// the item's colour go into its slots, and the player rests as long as they take).
        /// </summary>
        [Script("xml/drill.php")]
        private bool Drill(Call call)
        {
            var smithy = LoadSmithy(call.Login);
            var items = LoadItems(call.Login);
            var backpack = items.Root.Element("backpack").Elements("item").ToList();
            var drills = backpack.Where(i => i.Attribute("drill_time") != null).ToList();
            var rest = Math.Max(0, ((long?)smithy.Root.Attribute("rest_until") ?? 0) - Now);
            switch (call["mode"])
            {
                case "list":
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("relax", rest),
                        new XElement("drills_all", XDocument.Load(Path.Combine(DataDir, "smithy", "recipes.xml")).Root.Element("drills_all").Elements()),
                        new XElement("drills", drills.SelectMany(d => Enumerable.Repeat(d, (int?)d.Attribute("amount") ?? 1)).Select(d => new XElement("drill",
                            d.Attributes("id"), d.Attributes("art_id"), new XElement("name", (string)d.Element("title")),
                            new XElement("color", (string)d.Attribute("drill_color")), new XElement("drill_time", (string)d.Attribute("drill_time"))))),
                        new XElement("items", backpack.Where(i => (int?)i.Attribute("drill_slots") > 0).Select(i => new XElement("item", i.Attributes("id"),
                            new XAttribute("drill", (string)i.Attribute("drill_slots")), new XElement("name", (string)i.Element("title")),
                            new XElement("color", (string)i.Attribute("drill_color"))))),
                        new XElement("colors", smithy.Root.Elements("color").Select(c => new XElement("color", new XAttribute("know", "true"), c.Value)))));
                    return true;
                case "drill":
                    var item = backpack.FirstOrDefault(i => (string)i.Attribute("id") == call["item_id"] && (int?)i.Attribute("drill_slots") > 0);
                    var used = call.Form.Concat(call.Query).Where(f => f.Key.StartsWith("drills[")).Select(f => f.Value).ToList();
                    string error = null;
                    if (rest > 0) error = "You are resting after drilling.";
                    else if (item == null) error = "This item cannot be drilled.";
                    else if (used.Count == 0 || used.Count > (int)item.Attribute("drill_slots")) error = "The item has not so many slots.";
                    else if (used.GroupBy(id => id).Any(g => drills.FirstOrDefault(d => (string)d.Attribute("id") == g.Key) is not { } d
                                 || (string)d.Attribute("drill_color") != (string)item.Attribute("drill_color") || ((int?)d.Attribute("amount") ?? 1) < g.Count()))
                        error = "These drills do not fit the item.";
                    if (error != null)
                    {
                        AnswerError(call, error);
                        return true;
                    }
                    smithy.Root.SetAttributeValue("rest_until", Now + used.Sum(id => (int)drills.First(d => (string)d.Attribute("id") == id).Attribute("drill_time")));
                    foreach (var group in used.GroupBy(id => id))
                        Take(items, (string)drills.First(d => (string)d.Attribute("id") == group.Key).Attribute("art_id"), group.Count());
                    item.SetAttributeValue("drill_slots", (int)item.Attribute("drill_slots") - used.Count);
                    Save(smithy, items, call.Login);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XElement("msg", $"{(string)item.Element("title")} is drilled.")));
                    return true;
            }
            return false;
        }
    }
}
