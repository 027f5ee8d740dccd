/*
 * Rolls the lucky wheel. Enter sets the player's money, signs in on the wheel's state and waits
 * for the four sectors. Roll clicks a price button and waits for the prize's drop alert. The tests
 * check the wheel's final angle, the prize shown and the files written. They also check that an
 * unaffordable button is blocked and that closing returns to the square.
 */
using System.IO;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine.Engine;
using Xunit;
using ZenbeRix.Common.Scripts;
using ZenbeRix.MoneyItem.Scripts;

namespace Game.Tests.Economy
{
    /// <summary>The lucky wheel (167), opened on the state of luckywheelsBuildingObject as the main data gives it.</summary>
    public class LuckyWheelTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/LuckyWheel(Clone)/";
        private const string Bindings = Window + "_bindings/";
        private const string Buttons = Bindings + "_commonContainer/";
        private const string DropAlert = "UI/regularContainer/DropAlertWindow(Clone)";

        private void Enter(string money = "1500")
        {
            // The money is written before sign-in so the buttons' interactability follows it.
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("<user_money>1500<", $"<user_money>{money}<"));
            SignInInto("luckywheelsBuildingObject");
            RunUntil(() => EngineLoop.FindPath(Buttons + "_sectorGroup")?.transform.childCount == 4);
        }

        private static bool Interactable(string button) =>
            EngineLoop.FindPath(Buttons + button + "/_bindings/_button").GetComponent<UnityEngine.UI.Button>().interactable;

        /// <summary>Rolls with the button and waits for the drop alert of the prize.</summary>
        private void Roll(string button)
        {
            Command($"click {Buttons}{button}/_bindings/_button");
            RunUntil(() => EngineLoop.FindPath(DropAlert) != null, 20);
        }

        [Fact]
        public void ARollTakesThePriceTurnsTheWheelToTheServersSectorAndShowsThePrize()
        {
            Enter();
            Assert.Equal(("Wheel of fortune", "100"), (Text(Bindings + "_titleLabel"), Text(Buttons + "goldButton/_bindings/_moneyView/coinGroup/coinField")));
            Roll("goldButton");
            // The wheel turns the first sector (500 coins) under the win borders: -(360 - 90) - 270 - 45 degrees.
            Assert.Equal(135f, EngineLoop.FindPath(Buttons + "_sectorGroup").transform.localEulerAngles.z, 1);
            Assert.Equal("You won!", Text(DropAlert + "/_bindings/title"));
            // 500 coins: 5 silver.
            Assert.Equal(new[] { (MoneyType.Gold2, "5") }, EngineLoop.FindPath(DropAlert + "/_bindings/moneyContent")
                .GetComponentsInChildren<MoneyItemCompound>().Select(r => r.Deconstruct()));
            // 1500 - 100 for the roll + 500 won = 1900.
            Assert.Contains("<user_money>1900</user_money>", File.ReadAllText(PlayerFile));

            Command($"click {DropAlert}/_bindings/yesButton");
            // The yes button removes the alert at once, so the next Roll waits for a new one.
            Assert.Null(EngineLoop.FindPath(DropAlert));
            Roll("goldButton");
            Assert.Equal(new[] { "Ruby" }, EngineLoop.FindPath(DropAlert).GetComponentsInChildren<IItem>().Select(i => i.Model.Title));
            // The ruby won is written to the items file.
            Assert.Contains("art_id=\"1005\"", File.ReadAllText(Path.Combine(DataDir, "items", "hero.xml")));
        }

        [Fact]
        public void AButtonThePlayerCannotPayForIsBlocked()
        {
            Enter(money: "50");
            // 50 coins do not cover the gold roll's price of 100.
            Assert.False(Interactable("goldButton"));
            // The crystal button stays interactable with the same 50 coins.
            Assert.True(Interactable("crystalButton"));
        }

        [Fact]
        public void ClosingTheWheelLeavesIt()
        {
            Enter();
            Command($"click {Window}closeButton");
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath(Window.TrimEnd('/')) == null);
            Assert.Contains("state=\"MainObject\"", File.ReadAllText(PlayerFile));
        }
    }
}
