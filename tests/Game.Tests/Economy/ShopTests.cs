/*
 * Drives the shop window as the signed-in hero through console commands, then checks what the
 * screen shows and what the player and items files hold after a purchase. Each test starts with
 * EnterTheShop, which returns only once the first item card has a title, so later reads through
 * the Card path find a filled card. Card names a cloned ShopItem under the items container, and
 * Buy names the purchase overlay opened by clicking a card. The file assertions check that a buy
 * took effect, not only that it was displayed.
 */
using System.IO;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The shop (199), entered through the HUD's shop link.</summary>
    public class ShopTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/Shop(Clone)/";
        private const string Card = Window + "itemsContainer/ShopItem(Clone)/";
        private const string Buy = "UI/overlayContainer/BuyShopItem(Clone)/";

        private void EnterTheShop()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare);
            Command("click HUD/Frame/shopButton");
            // The shop fills over several frames, so the wait is for the first card's title to
            // stop being null rather than for the window itself.
            RunUntil(() => Text(Card + "availableTitleField") != null);
        }

        /// <summary>
        /// Counts ShopItemViewExtension components under the items container, one for each card
        /// shown; the count changes when a tab or the search filter refills the list.
        /// </summary>
        private static int Cards => EngineLoop.FindPath(Window + "itemsContainer").GetComponentsInChildren<Prividex.Code.Modules.UI.Shop.Items.ShopItemViewExtension>().Length;

        [Fact]
        public void TheShopShowsTheFirstTabsItemsWithTheirPricesAndAnotherTabsOnClick()
        {
            EnterTheShop();
            Assert.Equal("Shop", Text(Window + "titleField"));
            Assert.Equal(2, Cards);
            Assert.Equal(new[] { "Iron sword", "You have 1", "500" },
                new[] { Text(Card + "availableTitleField"), Text(Card + "youHaveTextField"), Text(Card + "simpleMoneyRoot/simpleMoneyNominalRoot/coinGroup/coinField") });
            Assert.Equal("1500", Text(Window + "playerMoneyRoot/playerCoinsRoot/coinGroup/coinField"));
            // The potions tab replaces the cards, so the wait is for the new first title rather
            // than for the click.
            Command($"click {Window}tabsContainer/potions");
            RunUntil(() => Text(Card + "availableTitleField") == "Healing potion");
            Assert.Equal(1, Cards);
            // The discounts button must be missing or inactive in the hierarchy: the pattern maps
            // only the active case to a non-null string, which Assert.Null rejects.
            Assert.Null(EngineLoop.FindPath(Window + "discountsButton") is { activeInHierarchy: true } ? "shown" : null);
        }

        [Fact]
        public void ADiscountLowersThePriceAndTheBuyTakesItFromTheMoneyAndPutsTheItemIntoTheBackpack()
        {
            EnterTheShop();
            Command($"type {Window}searchFilter dagger");
            // The list is refilled across frames after typing, so the wait is on the card count.
            RunUntil(() => Cards == 1);
            // Before any discount is chosen, the dagger's card already shows a was price of 1200
            // and a now price of 900.
            Assert.Equal(new[] { "1200", "900" }, new[] { Text(Card + "simpleMoneyRoot/simpleMoneyWasRoot/coinGroup/coinField"),
                Text(Card + "simpleMoneyRoot/simpleMoneyNowRoot/coinGroup/coinField") });
            Command($"click {Window}discountsButton");
            const string discounts = "UI/overlayContainer/ShopDiscountChoice(Clone)/";
            RunUntil(() => Text(discounts + "entriesContainer/discount(Clone)/titleField") == "Smith's friend");
            Assert.Equal("10% off", Text(discounts + "entriesContainer/discount(Clone)/descriptionField"));
            Command($"click {discounts}entriesContainer/discount(Clone)/toggle");
            Command($"click {discounts}okButton");
            // Choosing the 10% discount lowers the now price: 900 less 10% is 810.
            RunUntil(() => Text(Card + "simpleMoneyRoot/simpleMoneyNowRoot/coinGroup/coinField") == "810");

            Command($"click {Card}hitZone");
            RunUntil(() => Text(Buy + "price/coinGroup/coinField") == "810");
            Command($"click {Buy}commitButton");
            RunUntil(() => Said("The purchase is made."));
            // 1500 coins less the 810 paid leaves 690 in the player file.
            Assert.Contains("<user_money>690</user_money>", File.ReadAllText(PlayerFile));
            Assert.Contains("<title>Steel dagger</title>", File.ReadAllText(ItemsFile));
            // The card's owned count refreshes after the purchase, so this is a wait and not an
            // assert.
            RunUntil(() => Text(Card + "youHaveTextField") == "You have 1");
        }

        [Fact]
        public void ABuyTheMoneyDoesNotCoverIsRefusedWithTheServersError()
        {
            EnterTheShop();
            Command($"click {Card}hitZone");
            RunUntil(() => Text(Buy + "price/coinGroup/coinField") == "500");
            Command($"type {Buy}numericStepper/inputField 4");
            // Four at 500 each gives 2000, more than the player's 1500. The price is already
            // updated within the typing command's frames, so a plain assert is enough.
            Assert.Equal("2000", Text(Buy + "price/coinGroup/coinField"));
            Command($"click {Buy}commitButton");
            RunUntil(() => Said("You do not have enough money."));
            // The refused buy leaves the stored money at 1500.
            Assert.Contains("<user_money>1500</user_money>", File.ReadAllText(PlayerFile));
        }
    }
}
