// The game server stand-in's scripts of the current player and the HUD (see Server.cs): the player data, answered
// from the <user_info> of the account's players/<login>.xml, and the buildings the HUD's links lead to.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>xml/persxml.php?mode=user_info: the signed-in player's data (uid: another player's); a new account's name is its login.</summary>
        [Script("xml/persxml.php")]
        private bool PlayerData(Call call)
        {
            if (call["mode"] != "user_info") return false;
            var login = Player(call);
            var info = new XElement(LoadPlayer(login).Root.Element("user_info") ?? new XElement("user_info"));
            if (info.Element("name") == null) info.Add(new XElement("name", login));
            if (info.Element("user_id") == null) info.Add(new XElement("user_id", ReadAccounts().First(a => a.login == login).uid));
            AnswerXml(call.Context, new XElement("root", info));
            return true;
        }

        /// <summary>
        /// The HUD's links (the top data's ShopLnk, AucLink, CraftLink and SlotsLink) take the player into the building:
        /// its name becomes the main state, which the client then reads. The client maps no name to the smithy yet.
        /// </summary>
        [Script("shop.php")]
        [Script("auction.php")]
        [Script("craft.php")]
        [Script("slots.php")]
        private bool EnterBuilding(Call call)
        {
            var building = new Dictionary<string, string>
            {
                ["shop.php"] = "ShopBuildingObject", ["auction.php"] = "auctionBuildingObject",
                ["craft.php"] = "craftBuildingObject", ["slots.php"] = "slotsgameBuildingObject"
            }[call.Path];
            var player = LoadPlayer(call.Login);
            player.Root.Element("main").SetAttributeValue("state", building);
            player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("building", new XAttribute("error", "0")));
            return true;
        }
    }
}
