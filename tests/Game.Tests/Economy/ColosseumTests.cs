/*
 * Covers the windows of the colosseum, the dark vaults and the tower of despair. Each is entered
 * by signing in with the main data's state set to that building. Find returns a window object only
 * while it is active, so a hidden panel counts as absent, and Text reads labels relative to the
 * window. The tests check signing up against bots, leaving, buying a vault entry, a refused
 * payment and a tower bid, and confirm what the server stored through the player's and colosseum
 * files.
 */
using System.IO;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The colosseum, dark vaults and tower of despair (029), entered as the main data's state names them.</summary>
    public class ColosseumTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/ColosseumEtc(Clone)/";

        /// <summary>
        /// The server's colosseum record for the signed-in player.
        /// </summary>
        private string ColosseumFile => Path.Combine(DataDir, "colosseum", "hero.xml");

        private void EnterAs(string state)
        {
            // The window counts as open once its title shows.
            SignInInto(state);
            RunUntil(() => Find("title") != null);
        }

        /// <summary>The window's object at that path while it shows (active).</summary>
        private static GameObject Find(string path) => EngineLoop.FindPath(Window + path) is { activeInHierarchy: true } found ? found : null;

        /// <summary>
        /// Hides EconomyTest.Text so that paths are read relative to the window.
        /// </summary>
        private static new string Text(string path) => EconomyTest.Text(Window + path);

        [Fact]
        public void TheColosseumSignsUpAgainstBotsAndThenHoldsThePlayerThere()
        {
            EnterAs("coliseumBuildingObject");
            Assert.Equal("Colosseum", Text("title"));
            const string form = "colosseum/bindings/";
            RunUntil(() => Find(form + "NotEnteredSub/EnterButton") != null);
            Assert.NotNull(Find(form + "LeftHumanFlag"));
            Assert.NotNull(Find("closeButton"));
            // The ghosts toggle signs up against bots, which the file then records as bot="1".
            Command($"click {Window}{form}NotEnteredSub/FightWithGhostsToggle");
            Command($"click {Window}{form}NotEnteredSub/EnterButton");
            RunUntil(() => Find(form + "EnteredSub/TeamMembersContainer/teamMember(Clone)/nickname") != null);
            // The entry number and the team sizes come from the server's answer.
            Assert.Equal("Request 41", Text(form + "EnteredSub/EntryNumber"));
            Assert.Equal(new[] { "3", "3" }, new[] { Text(form + "EnteredSub/MyTeamMembersCount"), Text(form + "EnteredSub/OpponentTeamMembersCount") });
            Assert.Equal("hero", Text(form + "EnteredSub/TeamMembersContainer/teamMember(Clone)/nickname"));
            // Once the player has signed up, the close button hides, so the player cannot leave.
            Assert.Null(Find("closeButton"));
            Assert.Contains("in_request=\"1\" bot=\"1\"", File.ReadAllText(ColosseumFile));
        }

        [Fact]
        public void LeavingTheColosseumTakesThePlayerBackToTheSquare()
        {
            EnterAs("coliseumBuildingObject");
            RunUntil(() => Find("closeButton") != null);
            Command($"click {Window}closeButton");
            // Waits both for the game state to return to the main square and for the window to be
            // gone.
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath(Window.TrimEnd('/')) == null);
            Assert.Contains("state=\"MainObject\"", File.ReadAllText(PlayerFile));
        }

        [Fact]
        public void TheDarkVaultsSellAnEntryForMoneyAndSignUpWithIt()
        {
            EnterAs("bttlgroundBuildingObject");
            const string form = "darkVaults/bindings/NotEnteredSub/";
            // The members count starts empty, so the wait also covers that data arriving.
            RunUntil(() => Find(form + "SlotsRoot/BuySlotButtonRoot/BuySlotButton") != null && Text(form + "NotEnteredHumansMembersCount") != "");
            Assert.Equal(new[] { "Up to 5 a team", "Entries 0/2", "3" },
                new[] { Text(form + "MaximumTeamSize"), Text(form + "SlotsRoot/AvailableSlotsText"), Text(form + "NotEnteredHumansMembersCount") });
            Command($"click {Window}{form}SlotsRoot/BuySlotButtonRoot/BuySlotButton");
            const string buy = "UI/overlayContainer/BuyVaultSlot(Clone)/";
            RunUntil(() => EngineLoop.FindPath(buy + "yesButton") != null);
            // The entry price is 500 coins.
            Assert.Equal("500", EngineLoop.FindPath(buy + "price/coinGroup/coinField").GetComponent<TMPro.TextMeshProUGUI>().text);
            Command($"click {buy}yesButton");
            RunUntil(() => Text(form + "SlotsRoot/AvailableSlotsText") == "Entries 1/2");
            // Buying the entry lowers the money from 1500 to 1000 and raises the entries to 1 of
            // 2.
            Assert.Contains("<user_money>1000</user_money>", File.ReadAllText(PlayerFile));
            Command($"click {Window}{form}EnterButton");
            RunUntil(() => Find("darkVaults/bindings/EnteredSub/EnteredHumansMembersCount") != null);
            // Entering raises the count of humans from 3 to 4.
            Assert.Equal("4", Text("darkVaults/bindings/EnteredSub/EnteredHumansMembersCount"));
            Assert.Null(Find("closeButton"));
        }

        [Fact]
        public void AnEntryThePlayerCannotPayForIsRefusedWithTheServersError()
        {
            // 300 coins is less than the 500 the entry costs.
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("<user_money>1500", "<user_money>300"));
            EnterAs("bttlgroundBuildingObject");
            const string form = "darkVaults/bindings/NotEnteredSub/";
            RunUntil(() => Find(form + "SlotsRoot/BuySlotButtonRoot/BuySlotButton") != null);
            Command($"click {Window}{form}SlotsRoot/BuySlotButtonRoot/BuySlotButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/BuyVaultSlot(Clone)/yesButton") != null);
            Command("click UI/overlayContainer/BuyVaultSlot(Clone)/yesButton");
            RunUntil(() => Said("You do not have enough money."));
            // The refused purchase leaves the 300 coins untouched.
            Assert.Contains("<user_money>300</user_money>", File.ReadAllText(PlayerFile));
        }

        [Fact]
        public void TheTowerTakesABidWithinItsLimitsAndThePlayerTakesPart()
        {
            EnterAs("despairBuildingObject");
            Assert.Equal("Tower of Despair", Text("title"));
            const string bidding = "tower/Bidding/bidding/bindings/";
            RunUntil(() => Find(bidding + "NotParticipatingIndicator") != null && Text(bidding + "DwarfsCount") != "");
            Assert.Equal(new[] { "6", "4", "200000" }, new[] { Text(bidding + "DwarfsCount"), Text(bidding + "HumansCount"), Text(bidding + "bonus/coinGroup/coinField") });
            // Typing 3 into the silver stepper makes a bid of 300, which the bid field shows and
            // which takes the money from 1500 to 1200.
            Command($"type {Window}{bidding}CoinsMultiStepper/silverStepper/inputField 3");
            Command($"click {Window}{bidding}MakeBidButton");
            RunUntil(() => Find(bidding + "ParticipatingIndicator") != null);
            Assert.Equal("300", Text(bidding + "yourBid/coinGroup/coinField"));
            Assert.Contains("<user_money>1200</user_money>", File.ReadAllText(PlayerFile));
            // As in the colosseum, taking part hides the close button.
            Assert.Null(Find("closeButton"));
        }
    }
}
