// The game server stand-in's battle scripts: the battle's params in the game data of an account in a battle, Battle
// Chaos's params in its building, and the effects editor's save. The battle's other files (config, participants'
// nicknames, abilities, spells info, Battle Chaos's script, the trainings, the effects' descriptor, the chips and
// pictures) are plain files under www.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// The battle's params (left_frame/fv) while the account is in a battle (state CombatObject, with its battle in
        /// data/battle/login.xml): the battle server's host and ports (the battle's port and ws_port, else this
        /// stand-in's), the account's id, the session's auth id, the
        /// game's id, the race and the field's size; in Battle Chaos's building, its script.
        /// </summary>
        private XElement WithBattleParams(string login, string sid, XElement main)
        {
            var fv = main.Element("left_frame")?.Element("fv");
            var path = Path.Combine(DataDir, "battle", login + ".xml");
            if (fv == null || sid == null) return main;
            var state = (string)main.Attribute("state");
            if (state == "battlechaosBuildingObject")
                fv.Add(new XElement("param", new XElement("name", "BattleChaosXml"), new XElement("value", "xml/battlechaos.php")));
            if (state != "CombatObject" || !File.Exists(path)) return main;
            var battle = XDocument.Load(path).Root;
            var values = new[]
            {
                ("host", "127.0.0.1"), ("port", (string)battle.Attribute("port") ?? BattlePort.ToString()),
                ("ws_port", (string)battle.Attribute("ws_port") ?? BattleWebSocketPort.ToString()), ("protocol", "ws"),
                ("user_id", ReadAccounts().First(a => a.login == login).uid), ("auth_id", AuthId(sid).ToString()),
                ("game_id", (string)battle.Attribute("game_id")), ("FieldWidth", (string)battle.Attribute("width")),
                ("FieldHeight", (string)battle.Attribute("height")), ("SpellInfoLnk", Url + "xml/spellinfo.php")
            };
            // The battle's host and port take the place of the map's.
            fv.Elements("param").Where(p => values.Any(v => v.Item1 == (string)p.Element("name"))).Remove();
            foreach (var (name, value) in values)
                fv.Add(new XElement("param", new XElement("name", name), new XElement("value", value)));
            return main;
        }

        /// <summary>
        /// The hero stepped onto a bot's cell on the map (the attack on an actor): with a battle for the account
        /// (data/battle/login.xml), the account goes to CombatObject and its client is told to load its game data again.
        /// </summary>
        private void AttackOnMap(string login, int location, (int x, int y) cell)
        {
            if (!File.Exists(Path.Combine(DataDir, "battle", login + ".xml"))
                || !World().Root.Elements("bot").Any(b => (int)b.Attribute("location") == location && Cell(b) == cell)) return;
            var player = LoadPlayer(login);
            player.Root.Element("main").SetAttributeValue("state", "CombatObject");
            player.Save(PlayerPath(login), SaveOptions.DisableFormatting);
            ReloadLocationsClient(login);
        }

        /// <summary>The battle's SpellInfoLnk, asked by POST (spell_ids): the spells' info file.</summary>
        [Script("xml/spellinfo.php")]
        private bool SpellsInfo(Call call)
        {
            AnswerXml(call.Context, XDocument.Load(Path.Combine(DataDir, "www", "xml", "spellinfo.php")).Root);
            return true;
        }

        /// <summary>The effects editor's save (POST abieData): the effects' descriptor the battle loads.</summary>
        [Script("save_abie_effects_data.php", SignedIn = false)]
        private bool SaveAbilitiesEffects(Call call)
        {
            if (string.IsNullOrEmpty(call["abieData"])) return false;
            File.WriteAllText(Path.Combine(DataDir, "www", "files", "abieffects", "descriptor.json"), call["abieData"]);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }
    }
}
