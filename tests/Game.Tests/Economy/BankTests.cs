/*
 * Drives the bank window through its main features. It covers town chests with their items and
 * free cells, buying a cell, and moving items between the bank's inventory view and whichever tab
 * is open. It also covers the extended access that other towns' chests need and that crystals buy,
 * exchanging crystals for coins, and saving a chest's order by dragging in sort mode. The UI is
 * read through object paths, and the result is confirmed in the server's bank and player files.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    public class BankTests : EconomyTest
    {
        /// <summary>
        /// Null when nothing sits at the path; otherwise the object is expected to carry a
        /// TextMeshPro label.
        /// </summary>
        private static string Text(string path) => EngineLoop.FindPath(path)?.GetComponent<TMPro.TextMeshProUGUI>().text;

        [Fact]
        public void TheChestsShowTheirItemsAndFreeCellsACellIsBoughtForCoinsAndClosingLeaves()
        {
            OpenBank();
            Assert.Equal(new[] { "Ruby", "Healing potion" }, Titles(Cells));
            // Two free cells besides the two items.
            Assert.Equal(2, FreeCells(Cells));
            // Typing a chest's name into the dropdown switches to that town's chest.
            Command($"type {Bank}Chest/chest/dropdown Harbour bank");
            RunUntil(() => Titles(Cells).SequenceEqual(new[] { "Rune of fire" }));
            Assert.Equal(2, FreeCells(Cells));
            // The other town's chest offers no slot for adding cells.
            Assert.Null(EngineLoop.FindPath(Cells + "/AddSlot(Clone)"));

            Command($"type {Bank}Chest/chest/dropdown Capital bank");
            Command($"click {Cells}/AddSlot(Clone)");
            Command("click UI/overlayContainer/BuyBankChestCell(Clone)/yesButton");
            // The purchase raises the free cells from 2 to 3 and the first safe's cell_count to 5,
            // at a cost of 300 coins out of 1500.
            RunUntil(() => FreeCells(Cells) == 3);
            Assert.Equal("5", (string)BankFile().Elements("safe").First().Attribute("cell_count"));
            Assert.Equal(1200, Coins());

            Command($"click {Bank}closeButton");
            RunUntil(() => EngineLoop.FindPath(Bank.TrimEnd('/')) == null);
        }

        [Fact]
        public void ItemsGoIntoTheOpenTabAndComeOutOfIt()
        {
            OpenBank();
            // An item's context button in the inventory view moves it into the open tab, here the
            // chest.
            Command($"click {ItemPath(BankInventory, "Silver ring")}/contextButton");
            RunUntil(() => Titles(Cells).Contains("Silver ring"));
            Assert.DoesNotContain("Silver ring", Titles(BankInventory));
            Assert.Contains(BankFile().Elements("safe").First().Elements("item"), item => (string)item.Element("title") == "Silver ring");

            Command($"click {ItemPath(Cells, "Healing potion")}/contextButton");
            // Taking the potion out adds a second potion entry to the inventory view, and the
            // backpack then holds three.
            RunUntil(() => Titles(BankInventory).Count(title => title == "Healing potion") == 2);
            Assert.Equal(new[] { "Ruby", "Silver ring" }, Titles(Cells));
            Assert.Contains("Healing potion x3", Backpack());

            Command($"click {Bank}tabs/SafeTab");
            // In the safe tab, the same click stores into the safe, which the file keeps under its
            // real element.
            RunUntil(() => Titles(SafeCells).SequenceEqual(new[] { "Steel dagger" }));
            Command($"click {ItemPath(BankInventory, "Iron sword")}/contextButton");
            RunUntil(() => Titles(SafeCells).Contains("Iron sword"));
            Assert.Contains(BankFile().Element("real").Elements("item"), item => (string)item.Element("title") == "Iron sword");
        }

        [Fact]
        public void AnotherTownsChestNeedsTheExtendedAccessWhichCrystalsBuy()
        {
            OpenBank();
            Command($"type {Bank}Chest/chest/dropdown Harbour bank");
            RunUntil(() => Titles(Cells).Any());
            Command($"click {ItemPath(Cells, "Rune of fire")}/contextButton");
            // Taking from another town's chest without extended access is refused, and the hint
            // shows.
            RunUntil(() => Shown("MessageDisplay") == "The chests of other towns need the extended access.");
            Assert.True(EngineLoop.FindPath(Bank + "Chest/chest/noExtendedAccessHinter").activeSelf);
            Command("click UI/overlayContainer/MessageDisplay(Clone)/buttonLabel");

            Command($"click {Bank}tabs/ServicesTab");
            RunUntil(() => Text(Bank + "Services/services/extendedAccessPurchaseRoot/extendedAccessPurchaseTermText") == "For 30 days");
            Command($"click {Bank}Services/services/extendedAccessPurchaseRoot/purchaseExtendedAccessButton");
            RunUntil(() => Text("UI/overlayContainer/BuyBankExtendedAccess(Clone)/termField") == "Extended access for 30 days?");
            Command("click UI/overlayContainer/BuyBankExtendedAccess(Clone)/yesButton");
            RunUntil(() => EngineLoop.FindPath(Bank + "Services/services/extendedAccessProlongationRoot").activeInHierarchy);
            // Buying the access leaves 7.5 crystals and sets access_left to 2592000, which is 30
            // days of 86400 seconds each.
            Assert.Equal(7.5m, (decimal)Player().Element("user_money_real"));
            Assert.Equal("2592000", (string)BankFile().Attribute("access_left"));

            Command($"click {Bank}tabs/ChestTab");
            Command($"click {ItemPath(Cells, "Rune of fire")}/contextButton");
            RunUntil(() => !Titles(Cells).Any());
            // With the access, the rune comes out and the hint hides again.
            Assert.False(EngineLoop.FindPath(Bank + "Chest/chest/noExtendedAccessHinter").activeSelf);
        }

        [Fact]
        public void WithoutTheExtendedAccessTheServicesTabShowsItsPurchaseAndNoTemplate()
        {
            OpenBank();
            Command($"click {Bank}tabs/ServicesTab");
            RunUntil(() => EngineLoop.Dump().Contains("/extendedAccessPurchaseTermText  \"For 30 days\""));
            // A '%' on any Services line would mean a text template was shown unfilled.
            Assert.DoesNotContain(EngineLoop.Dump().Split('\n'), line => line.StartsWith(Bank + "Services/") && line.Contains('%'));
        }

        [Fact]
        public void CrystalsAreExchangedForCoinsAtTheRate()
        {
            OpenBank();
            Command($"click {Bank}tabs/ServicesTab");
            // The rate shows 100 coins per crystal.
            RunUntil(() => Text(Bank + "Services/services/exchangeQuoteMoneyBar/coinField") == "100");
            Command($"click {Bank}Services/services/exchangeButton");
            Command("type UI/overlayContainer/BankExchange(Clone)/numericStepper/inputField 2.5");
            // 2.5 crystals at 100 each quote 250 coins before confirming.
            Assert.Equal("250", Text("UI/overlayContainer/BankExchange(Clone)/coinsMoneyView/coinField"));
            Command("click UI/overlayContainer/BankExchange(Clone)/yesButton");
            // Coins go from 1500 to 1500 + 250 = 1750, and the crystals fall by 2.5 to 10.
            RunUntil(() => Coins() == 1750);
            Assert.Equal(10m, (decimal)Player().Element("user_money_real"));
        }

        [Fact]
        public void DraggingAChestsItemInSortModeSavesTheChestsNewOrder()
        {
            OpenBank();
            var ruby = ItemPath(Cells, "Ruby");
            var potion = ItemPath(Cells, "Healing potion");
            Command($"click {Bank}Chest/chest/sortToggle");

            // The stand-in lays no grid out (the chest's items share a place): the mouse's places are the test's.
            Pointer(10, -10, held: true);
            Command($"hover {ruby}/titleField");
            Frames(1, 0.5f);
            Pointer(155, -10);
            Command($"hover {potion}/titleField");
            Pointer(155, -10, held: false);
            Frames(1);

            RunUntil(() => Titles(Cells).SequenceEqual(new[] { "Healing potion", "Ruby" }));
            var save = Server.Requests.Single(r => r.Query.GetValueOrDefault("mode") == "save_sort");
            // The save request names the chest and sends its id order; afterwards the file's first
            // safe lists 604 before 601.
            Assert.Equal(("safe_1", "604,601,602"), (save.Query["sort_mode"], save.Form["sort"]));
            Assert.Equal(new[] { "604", "601" }, BankFile().Elements("safe").First().Elements("item").Select(item => (string)item.Attribute("id")));
        }
    }
}
