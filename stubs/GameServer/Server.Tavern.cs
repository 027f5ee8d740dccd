// The game server stand-in's tavern (part 004's tavern, see Server.cs): xml/tavernxml.php from data/tavern/tavern.xml,
// the dialogs each player finished and the step each one is at in tavern/<login>.xml, and the tavern's exit.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private XElement Tavern() => XDocument.Load(Path.Combine(DataDir, "tavern", "tavern.xml")).Root;

        private string TavernPath(string login) => Path.Combine(DataDir, "tavern", login + ".xml");

        private XDocument TavernProgress(string login) =>
            File.Exists(TavernPath(login)) ? XDocument.Load(TavernPath(login)) : new XDocument(new XElement("tavern"));

        /// <summary>The player's record of a dialog (its step, finished="1"), made when asked for.</summary>
        private static XElement DialogProgress(XDocument progress, string id)
        {
            var dialog = progress.Root.Elements("dialog").FirstOrDefault(d => (string)d.Attribute("id") == id);
            if (dialog == null) progress.Root.Add(dialog = new XElement("dialog", new XAttribute("id", id), new XAttribute("step", "start")));
            return dialog;
        }

        /// <summary>
        /// xml/tavernxml.php: t=npcs the characters (dialogs_avail 1 while one of their dialogs is not finished), t=dialogs
        /// a character's unfinished dialogs, t=dialog a dialog's step for the player (with answer= the step that answer
        /// leads to; a step that ends the dialog finishes it and pays its reward).
        /// </summary>
        [Script("xml/tavernxml.php")]
        private bool TavernXml(Call call)
        {
            var tavern = Tavern();
            var progress = TavernProgress(call.Login);
            bool Finished(XElement dialog) => progress.Root.Elements("dialog")
                .Any(d => (string)d.Attribute("id") == (string)dialog.Attribute("id") && (string)d.Attribute("finished") == "1");
            var npc = tavern.Elements("npc").FirstOrDefault(n => (string)n.Attribute("id") == call["npc_id"]);
            switch (call["t"])
            {
                case "npcs":
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"),
                        new XElement("title", (string)tavern.Attribute("title")), new XElement("bld_picture", (string)tavern.Attribute("bld_picture")),
                        tavern.Elements("npc").Select(n => new XElement("npc", n.Attributes(),
                            new XAttribute("dialogs_avail", n.Elements("dialog").Any(d => !Finished(d)) ? 1 : 0), n.Element("description")))));
                    return true;
                case "dialogs":
                    AnswerXml(call.Context, npc == null
                        ? new XElement("root", new XAttribute("error", "There is no one here by that name."))
                        : new XElement("root", new XAttribute("error", "0"), npc.Elements("dialog").Where(d => !Finished(d))
                            .Select(d => new XElement("dialog", d.Attributes("id"), d.Attributes("title"), d.Attributes("icon")))));
                    return true;
                case "dialog":
                    var dialog = npc?.Elements("dialog").FirstOrDefault(d => (string)d.Attribute("id") == call["dialog_id"]);
                    if (dialog == null || Finished(dialog))
                    {
                        AnswerXml(call.Context, new XElement("root", new XAttribute("error", "This quest is not offered.")));
                        return true;
                    }
                    var record = DialogProgress(progress, call["dialog_id"]);
                    var step = dialog.Elements("step").First(s => (string)s.Attribute("id") == (string)record.Attribute("step"));
                    var answer = step.Elements("answer").FirstOrDefault(a => (string)a.Attribute("index") == call["answer"]);
                    if (answer != null)
                    {
                        step = dialog.Elements("step").First(s => (string)s.Attribute("id") == (string)answer.Attribute("next"));
                        record.SetAttributeValue("step", (string)step.Attribute("id"));
                        if ((string)step.Attribute("end") == "1")
                        {
                            // A finished dialog starts anew if the character offers it again (the refusal keeps it offered).
                            record.SetAttributeValue("step", "start");
                            record.SetAttributeValue("finished", (string)step.Attribute("end_status") == "1" ? "1" : null);
                            if (step.Attribute("reward") != null) Pay(call.Login, -(decimal)step.Attribute("reward"));
                        }
                        progress.Save(TavernPath(call.Login));
                    }
                    AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0"), new XAttribute("icon", (string)dialog.Attribute("icon")),
                        step.Attributes("end"), new XAttribute("end_status", (string)step.Attribute("end_status") ?? "0"),
                        new XAttribute("reloadFrame", (string)step.Attribute("reloadFrame") ?? "0"),
                        new XElement("target", (string)step.Attribute("target")), new XElement("npc", (string)step.Attribute("npc")),
                        new XElement("answers", step.Elements("answer").Select(a => new XElement("answer", a.Attributes("order"), a.Attributes("index"), a.Value)))));
                    return true;
            }
            return false;
        }

        /// <summary>action.php?acode=comeout: the tavern's exit (the client's own fallback link), back to the main square.</summary>
        [Script("action.php")]
        private bool TavernExit(Call call)
        {
            if (call["acode"] != "comeout") return false;
            var player = LoadPlayer(call.Login);
            player.Root.Element("main").SetAttributeValue("state", "MainObject");
            player.Save(PlayerPath(call.Login), SaveOptions.DisableFormatting);
            AnswerXml(call.Context, new XElement("root", new XAttribute("error", "0")));
            return true;
        }
    }
}
