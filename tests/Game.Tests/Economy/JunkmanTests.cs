/*
 * Exercises the junkman window. Enter signs in on his state and waits for the stock to load fully.
 * Offer moves an item, or part of a stack, onto the tray, and each offer is followed by a wait on
 * the quoted price. Selling, taking an item back, selling after the state has changed and closing
 * are each checked. The checks cover the price label, the tray and stock contents, the server's
 * requests and the player and items files.
 */
using System.IO;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The junkman (113), opened on the state of autobuyBuildingObject as the main data gives it.</summary>
    public class JunkmanTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/Junkman(Clone)/";
        private const string Bindings = Window + "_bindings/";
        private const string Stock = Bindings + "Inventory/light/itemsContainer";
        private const string Tray = Bindings + "_tillEightItemsGroup";
        private const string Count = "UI/regularContainer/ItemCountWindow(Clone)/_bindings/";

        /// <summary>
        /// Offers need the items' titles and amounts, so Enter waits until every stock item has its
        /// full data.
        /// </summary>
        private void Enter()
        {
            SignInInto("autobuyBuildingObject");
            RunUntil(() => Item(Stock, "Healing potion") != null && ItemsIn(Stock).All(i => i.Model.IsFullDataSet));
        }

        /// <summary>
        /// Null when no item has the title; more than one match throws.
        /// </summary>
        private static IItem Item(string path, string title) => ItemsIn(path).SingleOrDefault(i => i.Model.Title == title);

        /// <summary>Offers the item: its context button, then (for a stack) that many through the item count window.</summary>
        private void Offer(string title, int amount = 0)
        {
            var item = Item(Stock, title);
            // Renamed to its title so the command path to its context button is built from a known
            // name.
            item.GameObject.name = title;
            Command($"click {EngineLoop.PathOf(item.Transform)}/contextButton");
            // Zero means a single item: the context button moves it without the count window.
            if (amount == 0) return;
            RunUntil(() => EngineLoop.FindPath(Count + "_yesButton") != null);
            Command($"type {Count}_numericStepper/inputField {amount}");
            Command($"click {Count}_yesButton");
        }

        private static string Price => EngineLoop.FindPath(Bindings + "_moneyView/coinGroup/coinField").GetComponent<TMPro.TextMeshProUGUI>().text;

        [Fact]
        public void TheJunkmanQuotesTheOfferedItemsAndBuysThemAtThatPrice()
        {
            Enter();
            // Each offer asks a quote, shown as it comes: the next waits for it, lest an older one come last.
            Offer("Healing potion", 2);
            // Two potions quote 6, so each is worth 3.
            RunUntil(() => Price == "6");
            Offer("Healing potion", 1);
            // A third potion brings the quote to 9.
            RunUntil(() => Price == "9");
            Offer("Iron sword");
            // 49 - 9 = 40 for the sword.
            RunUntil(() => Price == "49");
            // The picks of one stack make one entry on the tray; the rest of it stays in the inventory.
            Assert.Equal(new[] { ("Healing potion", 3), ("Iron sword", 1) }, ItemsIn(Tray).Select(i => (i.Model.Title, i.Model.Amount)).OrderBy(p => p.Item1));
            // The stock keeps the potions not offered, and the sword has left it.
            Assert.Equal(2, Item(Stock, "Healing potion").Model.Amount);
            Assert.Null(Item(Stock, "Iron sword"));
            // The latest request carrying counts is the quote, and it went to this path.
            Assert.Equal("xml/abxml.php", Server.Requests.Last(r => r.Form.ContainsKey("counts")).Path);

            Command($"click {Bindings}_sellButton");
            RunUntil(() => Price == "0" && ItemsIn(Tray).Length == 0);
            Assert.False(EngineLoop.FindPath(Bindings + "_sellButton").GetComponent<UnityEngine.UI.Button>().interactable);
            // 1500 plus the 49 quoted gives 1549.
            Assert.Contains("<user_money>1549</user_money>", File.ReadAllText(PlayerFile));
            var items = File.ReadAllText(ItemsFile);
            // Only the text before <paperdoll is searched, so the sword must be gone from that
            // part whatever the paperdoll section holds.
            Assert.DoesNotContain("Iron sword", items.Substring(0, items.IndexOf("<paperdoll", System.StringComparison.Ordinal)));
            Assert.Contains("art_id=\"1003\" color=\"#dc0600\" amount=\"2\"", items);
        }

        [Fact]
        public void AnItemTakenBackFromTheTrayReturnsToTheInventoryAndThePriceFollows()
        {
            Enter();
            Offer("Healing potion", 4);
            // Four potions at 3 each quote 12.
            RunUntil(() => Price == "12");
            var offered = Item(Tray, "Healing potion");
            offered.GameObject.name = "offered";
            Command($"click {EngineLoop.PathOf(offered.Transform)}/contextButton");
            RunUntil(() => EngineLoop.FindPath(Count + "_yesButton") != null);
            Command($"type {Count}_numericStepper/inputField 3");
            Command($"click {Count}_yesButton");
            // Three taken back leave one on the tray: 1 × 3 = 3.
            RunUntil(() => Price == "3");
            // The three returned bring the stock stack back up to 4.
            Assert.Equal(4, Item(Stock, "Healing potion").Model.Amount);
            Assert.Equal(1, Item(Tray, "Healing potion").Model.Amount);
        }

        [Fact]
        public void ASaleAfterThePlayerHasLeftTheJunkmanChecksTheStateInsteadOfSelling()
        {
            Enter();
            Offer("Iron sword");
            RunUntil(() => Price == "40");
            // The player file now puts him on the square, as if he had left between the offer and
            // the sale.
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("state=\"autobuyBuildingObject\"", "state=\"MainObject\""));
            Command($"click {Bindings}_sellButton");
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath(Window.TrimEnd('/')) == null);
            // Nothing was sold: money stays at 1500 and the sword stays in the items file.
            Assert.Contains("<user_money>1500</user_money>", File.ReadAllText(PlayerFile));
            Assert.Contains("Iron sword", File.ReadAllText(ItemsFile));
        }

        [Fact]
        public void ClosingTheJunkmanLeavesHim()
        {
            Enter();
            Command($"click {Window}closeButton");
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath(Window.TrimEnd('/')) == null);
            // Closing writes the square's state back to the player file.
            Assert.Contains("state=\"MainObject\"", File.ReadAllText(PlayerFile));
        }
    }
}
