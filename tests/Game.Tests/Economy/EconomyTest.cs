using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Items;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;

namespace Game.Tests.Economy
{
    /// <summary>
    /// The program signed in as hero, in the auction (gone in by the HUD's auction link) or in the bank (the main data's
    /// state), and what the stand-in's files hold after: the player's money, backpack, lots and bank.
    /// </summary>
    public abstract class EconomyTest : ItemsTest
    {
        protected const string Auction = "UI/regularContainer/Auction(Clone)/";
        protected const string Bank = "UI/regularContainer/Bank(Clone)/";
        protected const string Cells = Bank + "Chest/chest/cellsContainer";
        protected const string SafeCells = Bank + "Safe/safe/cellsContainer";
        protected const string BankInventory = Bank + "Inventory/light/itemsContainer";

        protected void OpenAuction()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel()?.GameState == GameStates.MainSquare && EngineLoop.FindPath("HUD/Frame/auctionButton") != null);
            Command("click HUD/Frame/auctionButton");
            RunUntil(() => Lots("AllLots").Length > 0);
        }

        protected void OpenBank()
        {
            var player = Path.Combine(DataDir, "players", "hero.xml");
            File.WriteAllText(player, File.ReadAllText(player).Replace("state=\"MainObject\"", "state=\"bankBuildingObject\""));
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Titles(Cells).Any() && ItemsIn(BankInventory).Any() && ItemsIn(BankInventory).All(item => item.Model.IsFullDataSet));
        }

        /// <summary>Opens the auction's tab and waits for its list.</summary>
        protected void Tab(string tab, int count)
        {
            Command($"click {Auction}tabs/{tab}Tab");
            RunUntil(() => Lots(tab).Length == count);
        }

        /// <summary>The titles of the rows the auction tab's list shows, in order.</summary>
        protected static string[] Lots(string tab) => Rows(tab).Select(Title).ToArray();

        /// <summary>The path of the tab's row showing that title (the rows are named after their titles to tell them apart).</summary>
        protected static string Lot(string tab, string title)
        {
            var row = Rows(tab).Single(r => Title(r) == title);
            row.name = title;
            return EngineLoop.PathOf(row) + "/";
        }

        private static Transform[] Rows(string tab) =>
            EngineLoop.FindPath(Auction + tab + "/bindings/lotsContainer")?.transform.Cast<Transform>().Where(r => r.gameObject.activeSelf).ToArray() ?? new Transform[0];

        private static string Title(Transform row) => row.Find("item/titleField").GetComponent<TextMeshProUGUI>().text;

        /// <summary>The empty cells shown after a bank tab's items.</summary>
        protected static int FreeCells(string cells) => EngineLoop.FindPath(cells).transform.Cast<Transform>()
            .Count(child => child.gameObject.activeSelf && child.name == "Slot(Clone)");

        protected string PlayerFile => Path.Combine(DataDir, "players", "hero.xml");
        protected string ItemsFile => Path.Combine(DataDir, "items", "hero.xml");

        /// <summary>Signs in with the main data's state set to that building's.</summary>
        protected void SignInInto(string state)
        {
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("state=\"MainObject\"", $"state=\"{state}\""));
            StartProgram();
            SignIn("hero", "hero123");
        }

        protected static GameStates State => Ask<IGameModelProvider>().GetGameModel().GameState;

        /// <summary>A text at that path while it shows, else null.</summary>
        protected static string Text(string path) =>
            EngineLoop.FindPath(path) is { activeInHierarchy: true } found ? found.GetComponent<TMPro.TextMeshProUGUI>().text : null;

        /// <summary>Whether a message window shows that text (other windows' messages may show beside it).</summary>
        protected static bool Said(string text) => Object.FindObjectsOfType<TMPro.TextMeshProUGUI>()
            .Any(field => field.name == "messageTextField" && field.text == text);

        protected XElement LotsFile() => Load("auction", "lots.xml");

        protected XElement BankFile() => Load("bank", "hero.xml");

        protected XElement Player() => Load("players", "hero.xml").Element("user_info");

        protected long Coins() => (long)Player().Element("user_money");

        protected string[] Backpack(string login = "hero") => Load("items", login + ".xml").Element("backpack")
            .Elements("item").Select(item => (string)item.Element("title") + " x" + (string)item.Attribute("amount")).ToArray();

        /// <summary>A data file of the stand-in, read again while the stand-in is still writing it.</summary>
        private XElement Load(string folder, string file)
        {
            for (var attempt = 0; ; attempt++)
            {
                try { return XDocument.Load(Path.Combine(DataDir, folder, file)).Root; }
                catch (System.Exception e) when (attempt < 50 && (e is IOException || e is System.Xml.XmlException)) { System.Threading.Thread.Sleep(10); }
            }
        }
    }
}
