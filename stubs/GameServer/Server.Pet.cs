// The game server stand-in's pet scripts (part 004's pet paperdoll, see Server.cs): the account's pet from
// data/pet/<login>.xml, and feeding it, which the next load shows.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private string PetPath(string login) => Path.Combine(DataDir, "pet", login + ".xml");

        /// <summary>xml/persxml.php?mode=pet: the account's pet (an error without one).</summary>
        [Script("xml/persxml.php")]
        private bool Pet(Call call)
        {
            if (call["mode"] != "pet") return false;
            if (!File.Exists(PetPath(call.Login)))
                AnswerXml(call.Context, new XElement("root", new XAttribute("error", "You have no pet.")));
            else
                AnswerItems(call, XDocument.Load(PetPath(call.Login)).Root);
            return true;
        }

        /// <summary>action.php?acode=petfeed&amp;obj_id=: one of that food less, the pet's satiety 20 more (an error when full).</summary>
        [Script("action.php")]
        private bool FeedPet(Call call)
        {
            if (call["acode"] != "petfeed") return false;
            var pet = XDocument.Load(PetPath(call.Login), LoadOptions.PreserveWhitespace);
            var food = pet.Root.Element("food").Elements("item").FirstOrDefault(item => (string)item.Attribute("id") == call["obj_id"]);
            var satiety = (int)pet.Root.Attribute("food");
            var most = (int)pet.Root.Attribute("food_max");
            if (food == null || satiety >= most)
            {
                AnswerAction(call, food == null ? "There is no such food." : "The pet is not hungry.");
                return true;
            }
            UseUp(food, 1);
            pet.Root.SetAttributeValue("food", Math.Min(most, satiety + 20));
            pet.Save(PetPath(call.Login), SaveOptions.DisableFormatting);
            AnswerAction(call, "0");
            return true;
        }
    }
}
