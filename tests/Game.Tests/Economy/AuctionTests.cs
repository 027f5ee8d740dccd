/*
 * Drives the auction window end to end against a test server that keeps its data in XML files
 * under DataDir. The tests cover the lot lists and their filters, favourites, putting up a lot,
 * bids and buyouts with their tax, removing a lot, and the exchange's buy orders. Each test opens
 * the auction, clicks and types by object path, and waits with RunUntil for the UI to settle. It
 * then checks the server's files, its recorded requests, the backpack and the coin count.
 */
using System.IO;
using System.Linq;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    public class AuctionTests : EconomyTest
    {
        [Fact]
        public void TheListsShowAllLotsByTimeLeftTheCategoryTheFavouritesTheBidsAndThePlayersLotsAndClosingLeaves()
        {
            OpenAuction();
            // All four lots, ordered by time left.
            Assert.Equal(new[] { "Ruby", "Rune of fire", "Iron sword", "Steel dagger" }, Lots("AllLots"));
            // Choosing the first category narrows the list from four lots to two.
            Command($"click {Auction}AllLots/bindings/categoriesContainer/Category(Clone)/button");
            RunUntil(() => Lots("AllLots").Length == 2);
            Assert.Equal(new[] { "Iron sword", "Steel dagger" }, Lots("AllLots"));
            Tab("FavoriteLots", 1);
            Assert.Equal("Iron sword", Lots("FavoriteLots").Single());
            Tab("MyBets", 1);
            Assert.Equal("Rune of fire", Lots("MyBets").Single());
            Tab("MyLots", 1);
            Assert.Equal("Ruby", Lots("MyLots").Single());

            // Closing asks the server to leave; the main square's state closes the window.
            Command($"click {Auction}closeButton");
            // Auction ends with a slash so it can prefix child paths; trimming it names the window
            // itself.
            RunUntil(() => EngineLoop.FindPath(Auction.TrimEnd('/')) == null);
            // Leaving writes the main object back as the player's state in the player's file.
            Assert.Contains("state=\"MainObject\"", File.ReadAllText(Path.Combine(DataDir, "players", "hero.xml")));
        }

        [Fact]
        public void AFavouriteIsKeptAmongTheFavourites()
        {
            OpenAuction();
            Command($"click {Lot("AllLots", "Steel dagger")}favoriteToggle");
            Tab("FavoriteLots", 2);
            // Lot id 1 is the Steel dagger; its favorite attribute holds the name of the player
            // who marked it.
            Assert.Equal("hero", (string)LotsFile().Elements("lot").First(l => (string)l.Attribute("id") == "1").Attribute("favorite"));
            // The new favourite is listed before the one that was already there.
            Assert.Equal(new[] { "Steel dagger", "Iron sword" }, Lots("FavoriteLots"));
        }

        [Fact]
        public void ANewLotTakesItsItemFromTheBackpackAndPaysItsTax()
        {
            OpenAuction();
            Command($"click {Auction}tabs/NewLotTab");
            const string inventory = Auction + "NewLot/Inventory/light/itemsContainer";
            // Waits until the sword is listed and every item in that container has its full data
            // before clicking.
            RunUntil(() => Titles(inventory).Contains("Iron sword") && ItemsIn(inventory).All(item => item.Model.IsFullDataSet));
            Command($"click {ItemPath(inventory, "Iron sword")}/contextButton");
            Command($"click {Auction}NewLot/bindings/commitButton");
            RunUntil(() => Shown("MessageDisplay") == "The lot is put up.");
            var lot = LotsFile().Elements("lot").Single(l => (string)l.Attribute("owner") == "hero" && (string)l.Element("item").Element("title") == "Iron sword");
            Assert.Equal("86400", (string)lot.Attribute("expire_lot"));
            Assert.DoesNotContain("Iron sword x1", Backpack());
            // The tax is taken from the expected_tax query of the last auction_add request;
            // starting from 1500, coins drop by that tax alone.
            var tax = long.Parse(Server.Requests.Last(r => r.Path == "xml/auction_add.php").Query["expected_tax"]);
            Assert.True(tax > 0);
            Assert.Equal(1500 - tax, Coins());
        }

        [Fact]
        public void ABidPaysTheLowestNextBidWithItsTaxAndTheWindowShowsTheMoneyLeft()
        {
            const string money = Auction + "bindings/playerMoneyLayout/playerMoney/coinGroup/coinField";
            OpenAuction();
            // The money field must first show the starting 1500, so the later change can be told
            // apart.
            RunUntil(() => Text(money) == "1500");
            Command($"click {Lot("AllLots", "Steel dagger")}bidButton");
            Command("click UI/overlayContainer/AuctionMakeBid(Clone)/bindings/commitButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/AuctionMakeBid(Clone)") == null);
            Assert.Equal("hero", (string)LotsFile().Elements("lot").First(l => (string)l.Attribute("id") == "1").Attribute("bidder"));
            // The bid on lot 1 is 320 and its tax is 18, so coins go from 1500 to 1500 - 320 - 18
            // = 1162, which the money field then shows.
            Assert.Equal("320", (string)LotsFile().Elements("lot").First(l => (string)l.Attribute("id") == "1").Attribute("bid_price"));
            Assert.Equal(1500 - 320 - 18, Coins());
            RunUntil(() => Text(money) == "1162");
        }

        [Fact]
        public void ABuyoutWithoutEnoughMoneyShowsTheServersErrorAndOneWithItBuysTheLot()
        {
            var player = Path.Combine(DataDir, "players", "hero.xml");
            // Lowers the stored money from 1500 to 900 before signing in, so the dagger's buyout
            // cannot be paid.
            File.WriteAllText(player, File.ReadAllText(player).Replace("<user_money>1500", "<user_money>900"));
            OpenAuction();
            Command($"click {Lot("AllLots", "Steel dagger")}buyoutButton");
            Command("click UI/overlayContainer/AuctionMakeBid(Clone)/bindings/commitButton");
            RunUntil(() => Shown("MessageDisplay") == "You do not have enough money.");
            // The refused buyout leaves the 900 coins untouched.
            Assert.Equal(900, Coins());

            // Dismisses the message and closes the bid window before the second attempt.
            Command("click UI/overlayContainer/MessageDisplay(Clone)/buttonLabel");
            Command("click UI/overlayContainer/AuctionMakeBid(Clone)/closeButton");
            Command($"click {Lot("AllLots", "Iron sword")}buyoutButton");
            Command("click UI/overlayContainer/AuctionMakeBid(Clone)/bindings/commitButton");
            // Buying the sword removes its lot, leaving three in the list and no lot with id 4 in
            // the file, at a cost of 400 plus 22 tax.
            RunUntil(() => Lots("AllLots").Length == 3);
            Assert.DoesNotContain(LotsFile().Elements("lot"), l => (string)l.Attribute("id") == "4");
            // Skip(6) looks past the backpack's first six entries, so a sword already among them
            // does not satisfy the check.
            Assert.Contains("Iron sword x1", Backpack().Skip(6));
            Assert.Equal(900 - 400 - 22, Coins());
        }

        [Fact]
        public void RemovingALotGivesItsItemBack()
        {
            OpenAuction();
            Tab("MyLots", 1);
            Command($"click {Lot("MyLots", "Ruby")}removeLotButton");
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            RunUntil(() => Lots("MyLots").Length == 0);
            Assert.DoesNotContain(LotsFile().Elements("lot"), l => (string)l.Attribute("owner") == "hero");
            // The ruby returns next to the one already held, so two backpack entries start with
            // Ruby.
            Assert.Equal(2, Backpack().Count(item => item.StartsWith("Ruby")));
        }

        [Fact]
        public void TheExchangeListsBuyOrdersAndSellsToOne()
        {
            OpenAuction();
            Tab("AllBirjaEntries", 3);
            // Three buy orders are listed on the exchange.
            Assert.Equal(new[] { "Rune of fire", "Healing potion", "Ruby" }, Lots("AllBirjaEntries"));
            Command($"click {Lot("AllBirjaEntries", "Healing potion")}birjaSellButton");
            Command("click UI/overlayContainer/BirjaSell(Clone)/bindings/commitButton");
            RunUntil(() => Lots("AllBirjaEntries").Length == 2);
            // The sale moves one potion from the player to the smith account and pays 120 less a 7
            // tax.
            Assert.Contains("Healing potion x2", Backpack());
            Assert.Contains("Healing potion x3", Backpack("smith"));
            Assert.Equal(1500 + 120 - 7, Coins());
            Tab("MyBirjaEntries", 1);
            // The player's own buy order is the rune.
            Assert.Equal("Rune of fire", Lots("MyBirjaEntries").Single());
        }
    }
}
