/*
 * Opens the payments window through the purchase UI mediator after sign-in and checks its four
 * tabs. These are the common tab's sum buttons and bonus items, the bonus scale's slider and
 * checkmarks, a timed promotion and the payment history. Another test types an amount on the scale
 * and checks the request sent. Others strip the bonuses from the payments file or follow the pay
 * button to the web shop. The last switches the platform to Android to buy a store product that
 * the store declines. Window and its tab paths anchor every lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.Purchasing;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;
using ZenbeRix.PaymentBonuses.Scripts;

namespace Game.Tests.Economy
{
    /// <summary>The payment bonuses (066), opened through the purchase UI mediator as the bank's top-up button does.</summary>
    public class PaymentsTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/Payments(Clone)/";
        private const string Common = Window + "_mainView/_commonTabController/_bindings/";
        private const string Scale = Window + "_mainView/_bonusesTabController/_bindings/";

        /// <summary>
        /// The mediator is called only once the game reaches the main square. The two sum buttons
        /// mark the common tab as loaded.
        /// </summary>
        private void Open()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare);
            Ask<IPurchaseUIMediator>().GoToPayments();
            RunUntil(() => EngineLoop.FindPath(Common + "_summButtonsGroup")?.transform.childCount == 2);
        }

        private static string[] Texts(string path, string field) => EngineLoop.FindPath(path).GetComponentsInChildren<TMPro.TextMeshProUGUI>()
            .Where(t => t.name == field).Select(t => t.text).ToArray();

        /// <summary>
        /// An item whose Model is still null gives a null title instead of throwing.
        /// </summary>
        private static string[] Shown(string path) => EngineLoop.FindPath(path).GetComponentsInChildren<IItem>().Select(i => i.Model?.Title).ToArray();

        private void Tab(string tab) => Command($"click {Window}_bindings/{tab}");

        [Fact]
        public void TheTabsShowTheBonusesTheScaleThePromotionsAndThePaymentsMade()
        {
            Open();
            Assert.Equal(new[] { "100", "500" }, Texts(Common + "_summButtonsGroup", "_label"));
            RunUntil(() => Shown(Common + "_bonusItemsGroup").SequenceEqual(new[] { "Iron sword" }));
            // The labels show 150 real money, a last payment of 50 and the wipe countdown as the
            // label formats it.
            Assert.Equal(("150", "50", "1d 1h 1m 1s"), (Text(Common + "_moneyRealLabel"), Text(Common + "_lastPaymentLabel"), Text(Common + "_wipeDateValueLabel")));
            Assert.Equal(new[] { "From level 1 to 10", "From level 11" }, Texts(Common + "_offersGroup", "_keyLabel"));
            var second = EngineLoop.FindPath(Common + "_summButtonsGroup").transform.GetChild(1);
            // Renamed so the click path can name the second sum button.
            second.name = "second";
            Command($"click {Common}_summButtonsGroup/second/_button");
            RunUntil(() => Shown(Common + "_bonusItemsGroup").SequenceEqual(new[] { "Ruby" }));
            Assert.Equal("A ruby for 500 crystals.", Text(Common + "_bonusTextLabel"));

            Tab("bonusesTab");
            // 150 crystals bought reach the first of two bonuses: the slider stands between them.
            Assert.Equal(0.5f, EngineLoop.FindPath(Scale + "_slider").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.Equal(new[] { true, false }, EngineLoop.FindPath(Scale + "_checkmarkContent").GetComponentsInChildren<PayBonusesTabCheckmark>()
                .Select(c => c.transform.Find("_checkIcon").GetComponent<UnityEngine.UI.Image>().enabled));

            Tab("promosTab");
            const string promo = Window + "_mainView/_promoTabController/_bindings/_promoGroup/Promo(Clone)/_bindings/";
            // The promotion fills in after its tab opens, so the title and the guaranteed item are
            // awaited.
            RunUntil(() => Text(promo + "_titleLabel") != null && Shown(promo + "_guaranteedItemsGroup").Length == 1);
            Assert.Equal(("Buy 200 crystals and get:", "20"), (Text(promo + "_titleLabel"), Text(promo + "_moneyGroup/_moneyAmountLabel")));
            // The hour-long countdown may already have ticked, so anything from 01:00:00 down to
            // 00:59:50 passes.
            Assert.Matches("^(01:00:00|00:59:5[0-9])$", Text(promo + "_timeGroup/_timeLabel"));
            Assert.Equal(new[] { "Rune of fire" }, Shown(promo + "_guaranteedItemsGroup"));
            Assert.Equal(new[] { "Steel dagger" }, Shown(promo + "_chanceItemsGroup"));

            Tab("historyTab");
            const string history = Window + "_mainView/_historyTabController/_bindings/_itemsGroup";
            // Two past payments, listed in date order.
            RunUntil(() => EngineLoop.FindPath(history)?.transform.childCount == 2);
            Assert.Equal(new[] { "2026-11-02", "2026-12-01" }, Texts(history, "_dateLabel"));
            Assert.Equal(new[] { "Card", "Terminal" }, Texts(history, "_paySystemLabel"));
        }

        [Fact]
        public void AnAmountTypedOnTheScaleShowsWhatItWouldGive()
        {
            Open();
            Tab("bonusesTab");
            Command($"type {Scale}_showBonusesNumericStepper/inputField 600");
            // Typing 600 shows the ruby, the same bonus the 500 button gives.
            RunUntil(() => Shown(Scale + "_showBonusesItemsGroup").SequenceEqual(new[] { "Ruby" }));
            Assert.Equal("x 600", Text(Scale + "_showBonusesRealMoneyGroup/_showBonusesRealMoneyLabel"));
            // The typed sum reaches the server as mode=virt_pay with summ=600. GetValueOrDefault
            // keeps requests without a mode from throwing.
            Assert.Contains(Server.Requests, r => r.Query.GetValueOrDefault("mode") == "virt_pay" && r.Query["summ"] == "600");
        }

        [Fact]
        public void WithoutBonusesOnOfferThePaymentsShowWithAnEmptyScale()
        {
            var file = System.IO.Path.Combine(DataDir, "payments", "payments.xml");
            // Singleline lets .*? span line breaks, and the lazy match removes each bonuses
            // element only up to its own closing tag.
            System.IO.File.WriteAllText(file, System.Text.RegularExpressions.Regex.Replace(System.IO.File.ReadAllText(file), "<bonuses>.*?</bonuses>", "",
                System.Text.RegularExpressions.RegexOptions.Singleline));
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare);
            Ask<IPurchaseUIMediator>().GoToPayments();
            RunUntil(() => Text(Common + "_moneyRealLabel") == "150");
            // One more frame runs before the scale is read.
            Frames(1);
            // Even without bonuses the main view stands at full scale.
            Assert.Equal(Vector3.one, EngineLoop.FindPath(Window + "_mainView").transform.localScale);
            Tab("bonusesTab");
            Assert.Empty(EngineLoop.FindPath(Scale + "_checkmarkContent").GetComponentsInChildren<PayBonusesTabCheckmark>());
        }

        [Fact]
        public void WithoutTheSocialShopThePayButtonOpensTheWebShopForThePlayer()
        {
            Open();
            // Cleared first so only the click's URL is compared.
            Application.OpenedUrls.Clear();
            Command($"click {Common}_openPaySystemButton");
            // The shop URL carries the signed-in player's nick as nickname.
            Assert.Equal(new[] { Boot.ServerUrl + "shop/?nickname=hero" }, Application.OpenedUrls);
        }

        [Fact]
        public void OnAMobileThePaymentsOfferTheStoresProductsWhosePurchaseTheStoreLeavesUnpaid()
        {
            // Set before StartProgram so the program starts as on Android. The finally restores it
            // because Application.platform is shared with the other tests.
            Application.platform = RuntimePlatform.Android;
            try
            {
                StartProgram();
                // The search includes inactive objects, and the single product id yields one
                // mobile offer; it is set before sign-in.
                SceneBuilder.Set(Object.FindObjectOfType<PurchaseController>(true), "productIds", new List<string> { "crystals_100" });
                SignIn("hero", "hero123");
                RunUntil(() => State == GameStates.MainSquare);
                Ask<IPurchaseUIMediator>().GoToPayments();
                RunUntil(() => EngineLoop.FindPath(Common + "_mobileOffersRow1")?.transform.childCount == 1);
                // On mobile the web-shop button is hidden.
                Assert.False(EngineLoop.FindPath(Common + "_openPaySystemButton").activeInHierarchy);
                Command($"click {Common}_mobileOffersRow1/_mobileOfferPrototype(Clone)/purchaseButton");
                RunUntil(() => Text("UI/overlayContainer/PurchasingIndications(Clone)/messageField") == "The purchase failed: PaymentDeclined");
                // The declined purchase leaves real money at 12.5.
                Assert.Equal("12.5", (string)Player().Element("user_money_real"));
            }
            finally
            {
                Application.platform = RuntimePlatform.LinuxPlayer;
            }
        }
    }
}
