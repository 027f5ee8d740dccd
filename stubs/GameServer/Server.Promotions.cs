// The game server stand-in's promotions (parts 188 and 206, with 007's promo icons' loader): the promo icons from
// data/promotions/promotional.xml, and the player's temporary effects from data/promotions/<login>.xml, each counting
// down from the stand-in's start.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private readonly DateTime effectsSince = DateTime.UtcNow;

        /// <summary>xml/promotional.php: the promo icons (the same for every player); with a mode, an icon's own link.</summary>
        [Script("xml/promotional.php")]
        private bool PromoIcons(Call call)
        {
            // An icon's own link (one without a target) is asked of the server: it answers done.
            AnswerXml(call.Context, call["mode"] != null ? new XElement("root", new XAttribute("error", "0"))
                : XDocument.Load(Path.Combine(DataDir, "promotions", "promotional.xml")).Root);
            return true;
        }

        /// <summary>
        /// srv/user/bpxml?mode=timeitems: the player's temporary effects with the seconds each has left; one whose time
        /// has run out is gone.
        /// </summary>
        [Script("srv/user/bpxml")]
        private bool TempEffects(Call call)
        {
            if (call["mode"] != "timeitems") return false;
            var file = Path.Combine(DataDir, "promotions", call.Login + ".xml");
            var passed = (long)(DateTime.UtcNow - effectsSince).TotalSeconds;
            var effects = File.Exists(file) ? XDocument.Load(file).Root.Elements("item").Select(e => new XElement(e)).ToList() : new();
            effects.ForEach(e => e.SetAttributeValue("expire", (long)e.Attribute("expire") - passed));
            AnswerItems(call, new XElement("root", new XAttribute("error", "0"), effects.Where(e => (long)e.Attribute("expire") > 0)));
            return true;
        }
    }
}
