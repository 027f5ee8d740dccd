/*
 * Drives the graveyard window after a death. Each test edits the player's money and the
 * graveyard's default time in the data files, signs in on the graveyard state, clicks through the
 * window, then checks the labels, the game state and what the server wrote back. Die is the shared
 * setup and waits until the 400 buyout shows, so every test starts from a loaded window. The path
 * helpers all resolve under Window. The tests cover playing with death, a refused spin, paying the
 * buyout, failing to pay and too little time left.
 */
using System.IO;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The graveyard (132), opened on the state of graveyrdBuildingObject as the main data gives it.</summary>
    public class GraveyardTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/Graveyard(Clone)/root/";
        private const string Result = "UI/overlayContainer/PlayWithDeathResult(Clone)/";

        private string GraveyardFile => Path.Combine(DataDir, "graveyard", "hero.xml");

        /// <summary>
        /// Both replacements expect the data files to hold 1500 coins and a 600-second time, so the
        /// defaults leave them unchanged. The time is edited in default.xml, not in the player's
        /// own graveyard file.
        /// </summary>
        private void Die(string time = "600", string money = "1500")
        {
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("<user_money>1500<", $"<user_money>{money}<"));
            var graveyard = Path.Combine(DataDir, "graveyard", "default.xml");
            File.WriteAllText(graveyard, File.ReadAllText(graveyard).Replace("time=\"600\"", $"time=\"{time}\""));
            SignInInto("graveyrdBuildingObject");
            RunUntil(() => Text("regularContentRoot/feeMoneyBar/coinGroup/coinField") == "400");
        }

        /// <summary>
        /// Hides the base Text so every path here is relative to Window. It still returns null
        /// while the label is hidden.
        /// </summary>
        private static new string Text(string path) => EconomyTest.Text(Window + path);

        /// <summary>
        /// False both when the object is missing and when it is inactive. Alpha, unlike this,
        /// throws if the object does not exist.
        /// </summary>
        private static bool Shows(string path) => EngineLoop.FindPath(Window + path)?.activeInHierarchy == true;

        private static float Alpha(string path) => EngineLoop.FindPath(Window + path).GetComponent<CanvasGroup>().alpha;

        [Fact]
        public void PlayingWithDeathSpinsToTheServersOutcomeWhoseResultLowersTheBuyout()
        {
            Die();
            Assert.Equal("10:00", Text("regularContentRoot/timeField1"));
            Assert.True(Shows("regularContentRoot/playChoiceRoot"));
            Command($"click {Window}regularContentRoot/playChoiceRoot/playWithDeathButton");
            // The spin is clicked only once the play panel has faded fully in.
            RunUntil(() => Alpha("playContentRoot") == 1f);
            Command($"click {Window}playContentRoot/spinButton");
            RunUntil(() => EngineLoop.FindPath(Result + "messageField") != null, 20);
            Assert.Equal("The buyout is cheaper now.", EngineLoop.FindPath(Result + "messageField").GetComponent<TMPro.TextMeshProUGUI>().text);
            Command($"click {Result}closeButton");
            RunUntil(() => Alpha("regularContentRoot") == 1f && Alpha("playContentRoot") == 0f);
            // The spin's result halved the fee: the buyout drops from 400 to 200.
            Assert.Equal("200", Text("regularContentRoot/feeMoneyBar/coinGroup/coinField"));
            // One spin a death: the choice to play is gone.
            Assert.False(Shows("regularContentRoot/playChoiceRoot"));
            // hold="1" marks the spin as spent; the next test writes the same value to fake an
            // earlier play.
            Assert.Contains("hold=\"1\"", File.ReadAllText(GraveyardFile));
        }

        [Fact]
        public void ASpinTheServerRefusesShowsItsErrorAndLetsThePlayerLeaveThePlay()
        {
            Die();
            Command($"click {Window}regularContentRoot/playChoiceRoot/playWithDeathButton");
            RunUntil(() => Alpha("playContentRoot") == 1f);
            // Played meanwhile in another session.
            File.WriteAllText(GraveyardFile, File.ReadAllText(Path.Combine(DataDir, "graveyard", "default.xml")).Replace("hold=\"0\"", "hold=\"1\""));
            // The client loaded before the file changed, so it still offers the spin. The server
            // reads hold="1" and refuses it.
            Command($"click {Window}playContentRoot/spinButton");
            RunUntil(() => Said("You have played with death already."));
            Command($"click {Window}playContentRoot/closePlayButton");
            RunUntil(() => Alpha("regularContentRoot") == 1f && Alpha("playContentRoot") == 0f);
        }

        [Fact]
        public void TheBuyoutPaysTheFeeAndBringsThePlayerBackToTheSquare()
        {
            Die();
            Command($"click {Window}regularContentRoot/payButton");
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath("UI/regularContainer/Graveyard(Clone)") == null);
            // 1500 coins minus the 400 buyout leaves 1100.
            Assert.Contains("<user_money>1100</user_money>", File.ReadAllText(PlayerFile));
        }

        [Fact]
        public void ABuyoutThePlayerCannotPayForShowsTheServersErrorAndKeepsThePlayerThere()
        {
            Die(money: "300");
            Command($"click {Window}regularContentRoot/payButton");
            RunUntil(() => Said("You do not have enough money."));
            // 300 coins are below the 400 fee, so the state stays Cemetery and the money is
            // untouched.
            Assert.Equal(GameStates.Cemetery, State);
            Assert.Contains("<user_money>300</user_money>", File.ReadAllText(PlayerFile));
        }

        [Fact]
        public void WithLessThanTheMinimumTimeLeftPlayingWithDeathIsNotOffered()
        {
            // 600 seconds showed as 10:00; 45 shows as 0:45, too little for the offer, so the
            // choice to play stays hidden.
            Die(time: "45");
            Assert.Equal("0:45", Text("regularContentRoot/timeField1"));
            Assert.False(Shows("regularContentRoot/playChoiceRoot"));
        }
    }
}
