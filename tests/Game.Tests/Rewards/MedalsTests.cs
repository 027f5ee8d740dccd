using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;
using VelroLix.Rewards;
using VelroLix.Rewards.BuyMedalWindow;
using VelroLix.Rewards.MedalHint.Interfaces;
using Xunit;

namespace Game.Tests.Rewards
{
    /// <summary>
    /// 007's medals: their model as the medals screen loads it, the program's medal hint, and the buy-medal window (its
    /// host, the character info window, is not built yet: the test builds the window as that window's overlay).
    /// </summary>
    public class MedalsTests : LoginTest
    {
        private RewardsModel StartAndLoad()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare);
            RewardsModel model = null;
            new RewardsModelLoaderController(Boot.Registry, new GameObject("Medals"), false, 1001, 5).LoadModel(m => model = m);
            RunUntil(() => model != null);
            return model;
        }

        private XElement Player() => XDocument.Load(Path.Combine(DataDir, "players", "hero.xml")).Root.Element("user_info");

        [Fact]
        public void TheMedalsLoadWithThePlayersMoneyAndTheHintShowsOne()
        {
            var model = StartAndLoad();
            Assert.Equal((12f, 4), (model.Crystals, model.Arts));
            Assert.Equal(new[] { "Brave", "Defender", "Hero of the realm", "Explorer" }, model.PermanentShop.Medals.Select(m => m.Title));
            Assert.Equal(new[] { true, false, false, false }, model.PermanentShop.Medals.Select(m => m.HasPassed));
            Assert.Equal(new[] { 3, 9 }, model.TemporaryShop.TimeLimits.Select(t => t.Limit));

            Ask<IMedalHintController>().Show(model.PermanentShop.Medals[1], false);
            Frames(1);
            Assert.Equal("Defender", EngineLoop.FindPath("MedalHint/_titleText").GetComponent<TMP_Text>().text);
            Assert.Equal("Stands for the town.", EngineLoop.FindPath("MedalHint/_viewGO/_content/description/_contentTransform/paragraph(Clone)/text").GetComponent<TMP_Text>().text);
            Assert.True(EngineLoop.FindPath("MedalHint/_viewGO/_content/buyable").activeSelf);
        }

        [Fact]
        public void AMedalIsBoughtWithCrystalsAndWithItsItemPermanentlyAndByTheHour()
        {
            var model = StartAndLoad();
            var hours = ViewBuilder.Prefab<RectTransform>("hours");
            var toggle = ViewBuilder.Build<BuyMedalHoursToggleCompound>("toggle", hours, ("convergenceScriptableObject", Boot.Registry));
            SceneBuilder.Set(toggle, "_toggle", toggle.gameObject.AddComponent<Toggle>());
            var window = ViewBuilder.Build<BuyMedalWindowCompound>("BuyMedalWindow", null, ("convergenceScriptableObject", Boot.Registry),
                ("_hoursTogglePrefab", hours.gameObject), ("_separatorPrefab", ViewBuilder.Prefab<RectTransform>("separator").gameObject),
                ("_convergence", Boot.ChatValues.Convergence));
            window.transform.Find("_view").gameObject.SetActive(false);
            window.transform.Find("_closeButton").gameObject.AddComponent<RectTransform>();

            MedalPurchaseInfo Buy(Medal medal, string toggleName)
            {
                MedalPurchaseInfo? bought = null;
                window.OnMedalPurchaseInfo += info => bought = info;
                window.SetModel(medal, model.TemporaryShop.TimeLimits);
                if (!EngineLoop.FindPath("BuyMedalWindow/" + toggleName).GetComponent<Toggle>().isOn) Command("click BuyMedalWindow/" + toggleName);
                Command("click BuyMedalWindow/_buyButton");
                RunUntil(() => bought != null);
                window.Hide();
                return bought.Value;
            }

            var defender = model.PermanentShop.Medals[1];
            var hourlyDefender = model.TemporaryShop.Medals[0];
            var realm = model.PermanentShop.Medals[2];
            // Permanently with crystals, by the hour (the first time, 3 hours) with its item and with crystals.
            Assert.True(Buy(defender, "_crystalsBuyToggle").PurchasedSuccessfully);
            Assert.Equal(("2.5", "4"), ((string)Player().Element("user_money_real"), (string)Player().Element("art_coin_count")));
            var byItem = Buy(hourlyDefender, "_coinsBuyToggle");
            Assert.Equal((true, PaymentOption.Coins, 3), (byItem.PurchasedSuccessfully, byItem.PaymentOption, byItem.TimeLimit.Limit));
            Assert.True(Buy(hourlyDefender, "_crystalsBuyToggle").PurchasedSuccessfully);
            Assert.Equal(("0.5", "3"), ((string)Player().Element("user_money_real"), (string)Player().Element("art_coin_count")));
            // 50 crystals are more than the player has: the server's error; its 3 coins are enough.
            var refused = Buy(realm, "_crystalsBuyToggle");
            Assert.Equal((true, "You do not have enough crystals."), (refused.IsError, refused.ErrorMessage));
            Assert.True(Buy(realm, "_coinsBuyToggle").PurchasedSuccessfully);

            var medals = XDocument.Load(Path.Combine(DataDir, "medals", "hero.xml")).Root.Elements("medal").ToDictionary(m => (string)m.Attribute("id"));
            Assert.Equal(("1", "21600", "1", "0"), ((string)medals["2"].Attribute("passed"), (string)medals["2"].Attribute("award_time"),
                (string)medals["3"].Attribute("passed"), (string)Player().Element("art_coin_count")));
        }
    }
}
