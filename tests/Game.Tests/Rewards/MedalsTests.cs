using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Rewards
{
    /// <summary>007's medals, the character info window's medals tab: the medals listed by tab with a medal's hint, and a
    /// medal bought through the window's buy-medal overlay, or refused by the server.</summary>
    public class MedalsTests : LoginTest
    {
        private const string Profile = "UI/regularContainer/CharacterInfoFromTopPanelButton(Clone)/rightGroup/profile/";
        private const string Rewards = Profile + "medals/_rewardsController/";
        private const string Medal = "/_scrollViewGo/_allParent/_allMedalsParent/medal(Clone)";
        private const string Window = Profile + "buyMedalWindow/_view/";
        private const string Permanent = Rewards + "_permanentMedalsTab";
        private const string Hourly = Rewards + "_temporaryMedalsAndAchievementsTab";

        private static bool Shows(string text) => EngineLoop.Dump().Contains(text);

        private static int Count(string path) => EngineLoop.Dump().Split('\n').Count(line => line.TrimEnd() == path);

        private string Player(string field) => (string)XDocument.Load(Path.Combine(DataDir, "players", "hero.xml")).Root.Element("user_info").Element(field);

        /// <summary>Opens the player's own profile from the HUD, then its medals tab, filtered by a medal's name if given.</summary>
        private void OpenMedals(string search = null)
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Ask<ICurrentPlayerModelProvider>().GetPlayerModel().IsPopulated
                && Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare && Shows("HUD/Frame/playerInfoButton"));
            Command("click HUD/Frame/playerInfoButton");
            RunUntil(() => Shows("_viewController/_text  \"Hero of the Square\""));
            Command($"click {Profile}tabs/medalsTab");
            RunUntil(() => Shows(Permanent + Medal));
            if (search == null) return;
            Command($"type {Rewards}_headerController/_view/_searchInputField {search}");
            RunUntil(() => Count(Permanent + Medal) == 1);
        }

        /// <summary>Clicks the medal shown in a tab, pays with the crystals or the item and buys.</summary>
        private void Buy(string tab, string toggle)
        {
            Command($"click {tab}{Medal}");
            RunUntil(() => Shows(Window + toggle));
            if (!Shows(Window + toggle + "  isOn=true")) Command($"click {Window}{toggle}");
            Command($"click {Window}_buyButton");
        }

        [Fact]
        public void TheMedalsAreListedByTabAndAMedalsClickShowsItsHint()
        {
            OpenMedals();
            // The permanent medals (by title: Brave, passed, Defender, Hero of the realm), the achievements (Explorer), those
            // sold by the hour (Defender).
            Assert.Equal(3, Count(Permanent + Medal));
            Assert.Contains("_openedMedalsText  \"Opened 1 of 3\"", EngineLoop.Dump());
            Command($"click {Permanent}{Medal}");
            RunUntil(() => Shows("MedalHint/_titleText  \"Brave\""));
            Assert.False(Shows(Window));
            Command($"click {Rewards}_permanentAchievementsTab/_view/_tabButton");
            RunUntil(() => Shows("_openedMedalsText  \"Opened 0 of 1\""));
            Assert.Equal(1, Count(Rewards + "_permanentAchievementsTab" + Medal));
            Assert.False(Shows(Permanent + "/_scrollViewGo"));
            Command($"click {Hourly}/_view/_tabButton");
            RunUntil(() => Count(Hourly + Medal) == 1);
            Assert.Contains(Hourly + "/_view/_buttonImage  sprite=active", EngineLoop.Dump());
        }

        [Fact]
        public void AMedalIsBoughtByTheHourWithItsItemAndPermanentlyWithCrystals()
        {
            OpenMedals("Defender");
            // By the hour (the first, 3 hours): 1 of the player's 4 medal coins; its time then runs above the tab's medals.
            Command($"click {Hourly}/_view/_tabButton");
            RunUntil(() => Count(Hourly + Medal) == 1);
            Buy(Hourly, "_coinsBuyToggle");
            RunUntil(() => Player("art_coin_count") == "3");
            RunUntil(() => Shows(Hourly + "/_scrollViewGo/_allParent/_topMedalsParent/medal(Clone)"));
            Command($"click {Permanent}/_view/_tabButton");
            Buy(Permanent, "_crystalsBuyToggle");
            RunUntil(() => Player("user_money_real") == "2.5");
            var defender = XDocument.Load(Path.Combine(DataDir, "medals", "hero.xml")).Root.Elements("medal").Single(m => (string)m.Attribute("id") == "2");
            Assert.Equal(("1", "10800"), ((string)defender.Attribute("passed"), (string)defender.Attribute("award_time")));
        }

        [Fact]
        public void AMedalDearerThanThePlayersCrystalsIsRefusedByTheServer()
        {
            OpenMedals("Hero");
            Buy(Permanent, "_crystalsBuyToggle");
            RunUntil(() => Message("You do not have enough crystals."));
            Assert.Equal("12.5", Player("user_money_real"));
        }

        [Fact]
        public void APermanentMedalNotSoldByTheHourIsLeftOutOfTheHourlyTab()
        {
            // Hero of the realm has no hourly item: the shop sells it permanently only.
            var awards = Path.Combine(DataDir, "medals", "awards.xml");
            var shop = XDocument.Load(awards);
            shop.Root.Element("temporary").Elements("item").Single(i => (string)i.Attribute("id") == "3").Remove();
            shop.Save(awards);
            OpenMedals();
            Command($"click {Hourly}/_view/_tabButton");
            RunUntil(() => Count(Hourly + Medal) == 1);
        }
    }
}
