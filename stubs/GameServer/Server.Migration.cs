// The game server stand-in's migration script (see Server.cs): a player who plays through a social network has
// <top> params of its own in players/<login>.xml (UnSocLink, the migration link, and UnSocText); the migration sets
// the account's e-mail and password and drops those params.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>The answer of flName=top: top.xml, with the player's own top params added; InCombat is 1 while the player is in a battle (CombatObject).</summary>
        private XElement Top(string login)
        {
            var top = XDocument.Load(Path.Combine(DataDir, "top.xml")).Root;
            var player = LoadPlayer(login).Root;
            var fv = top.Element("top").Element("fv");
            fv.Add(player.Element("top")?.Elements("param"));
            fv.Elements("param").First(p => (string)p.Element("name") == "InCombat")
                .SetElementValue("value", (string)player.Element("main")?.Attribute("state") == "CombatObject" ? 1 : 0);
            return top;
        }

        /// <summary>unsoc.php (the UnSocLink): POST email and pass, the account's e-mail and new password.</summary>
        [Script("unsoc.php")]
        private bool Migrate(Call call)
        {
            var email = call["email"] ?? "";
            var password = call["pass"] ?? "";
            string error = null;
            if (!email.Contains('@') || !email.Contains('.'))
                error = "The e-mail address is not valid.";
            else if (password.Length < 6 || password.Contains(' '))
                error = "The password must have at least 6 characters and no spaces.";
            if (error != null)
            {
                AnswerXml(call.Context, new XElement("unsoc", new XAttribute("error", error)));
                return true;
            }
            var accounts = Path.Combine(DataDir, "accounts.txt");
            File.WriteAllLines(accounts, File.ReadAllLines(accounts)
                .Select(line => line.Split(' ')[0] == call.Login ? $"{call.Login} {password} {line.Split(' ')[2]}" : line));
            var player = LoadPlayer(call.Login);
            player.Root.SetAttributeValue("email", email);
            player.Root.Element("top")?.Remove();
            player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("unsoc", new XAttribute("message", "Your account is bound to " + email + ".")));
            return true;
        }
    }
}
