// The game server stand-in's graveyard (see Server.cs): while the player's state is graveyrdBuildingObject, the main
// data carry the time left, the buyout's fee and whether the player may play with death, from data/graveyard/<login>.xml
// (default.xml for an account without one); the buyout and the spin change that file and the player's.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private const string Graveyard = "graveyrdBuildingObject";

        private string GraveyardPath(string login) => Path.Combine(DataDir, "graveyard", login + ".xml");

        private XDocument LoadGraveyard(string login) => XDocument.Load(File.Exists(GraveyardPath(login))
            ? GraveyardPath(login) : Path.Combine(DataDir, "graveyard", "default.xml"));

        /// <summary>The main data of a player in the graveyard with its Time, Fee and holdGame params.</summary>
        private XElement WithGraveyardParams(string login, XElement main)
        {
            var fv = main.Element("left_frame")?.Element("fv");
            if ((string)main.Attribute("state") != Graveyard || fv == null) return main;
            var graveyard = LoadGraveyard(login).Root;
            foreach (var (name, value) in new[] { ("Time", "time"), ("Fee", "fee"), ("holdGame", "hold") })
                fv.Add(new XElement("param", new XElement("name", name), new XElement("value", (string)graveyard.Attribute(value))));
            return main;
        }

        /// <summary>
        /// xml/graveyard.php: mode=buyout pays the fee and brings the player back to the square (the error when the
        /// money is short); mode=play spins once a death (hold="1" after it): the outcome is the file's next &lt;spin&gt;
        /// (id as the client's combinations count them, Lose when none is left): Resurrection brings the player back,
        /// a lowered price or time sets the fee (money) or the time (time).
        /// </summary>
        [Script("xml/graveyard.php")]
        private bool GraveyardScript(Call call)
        {
            var player = LoadPlayer(call.Login);
            if ((string)player.Root.Element("main").Attribute("state") != Graveyard)
            {
                AnswerError(call, "You are not in the graveyard.");
                return true;
            }
            var graveyard = LoadGraveyard(call.Login);
            var root = graveyard.Root;
            switch (call["mode"])
            {
                case "buyout":
                    if (!Pay(call.Login, (decimal)root.Attribute("fee")))
                    {
                        AnswerError(call, NotEnoughMoney);
                        return true;
                    }
                    Resurrect(call.Login);
                    AnswerError(call, "0");
                    return true;
                case "play":
                    if ((string)root.Attribute("hold") == "1")
                    {
                        AnswerError(call, "You have played with death already.");
                        return true;
                    }
                    var spin = root.Elements("spin").FirstOrDefault() ?? new XElement("spin", new XAttribute("id", "7"));
                    spin.Remove();
                    root.SetAttributeValue("hold", "1");
                    if (spin.Attribute("money") != null) root.SetAttributeValue("fee", (string)spin.Attribute("money"));
                    if (spin.Attribute("time") != null) root.SetAttributeValue("time", (string)spin.Attribute("time"));
                    graveyard.Save(GraveyardPath(call.Login));
                    if ((string)spin.Attribute("id") == "1") Resurrect(call.Login);
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XElement("combination",
                        new[] { "id", "money", "time" }.Where(a => spin.Attribute(a) != null).Select(a => new XElement(a, (string)spin.Attribute(a))))));
                    return true;
            }
            return false;
        }

        /// <summary>Back to the square; the next death starts from the default graveyard again.</summary>
        private void Resurrect(string login)
        {
            var player = LoadPlayer(login);
            player.Root.Element("main").SetAttributeValue("state", "MainObject");
            player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
            File.Delete(GraveyardPath(login));
        }
    }
}
