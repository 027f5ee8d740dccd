/*
 * Tests the slots and daily bonuses window entered from the HUD. A free spin must pay its win and
 * use up the free spin, a paid spin must take crystals, and a spin the player cannot pay for must
 * be refused with the buttons usable again. The combination and daily bonus lists must load only
 * when their tabs are shown. Player money and slots state are read back from the server's data
 * files.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Economy;
using Prividex.Code.Common.EnumsAndConstants;
using TMPro;
using UnityEngine.Engine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.ZenbeRixBuildings
{
    /// <summary>The slots and daily bonuses (004), entered through the HUD's slots link.</summary>
    public class SlotsTests : EconomyTest
    {
        /// <summary>
        /// Path prefixes of the window, its slot machine and its first spin button.
        /// </summary>
        private const string Slots = "UI/regularContainer/SlotsAndBonuses(Clone)/";
        private const string Machine = Slots + "commonContainer/slot/";
        private const string Spin = Machine + "buttonsGroup/RollButton(Clone)";

        /// <summary>
        /// Waits until the spin button can be clicked, which is when the machine is ready.
        /// </summary>
        private void EnterTheSlots()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath("HUD/Frame/slotsAndDailyBonusesButton") != null);
            Command("click HUD/Frame/slotsAndDailyBonusesButton");
            RunUntil(() => EngineLoop.FindPath(Spin)?.GetComponent<Button>().interactable == true);
        }

        /// <summary>
        /// The player's crystals, read from the server's player data as a decimal.
        /// </summary>
        private decimal Crystals() => (decimal)Player().Element("user_money_real");

        /// <summary>The texts each row under that content shows, a row's texts joined by spaces.</summary>
        private static string[] Rows(string content) => EngineLoop.FindPath(Slots + "commonContainer/" + content).transform.Cast<UnityEngine.Transform>()
            .Select(row => string.Join(" ", row.GetComponentsInChildren<TextMeshProUGUI>().Select(text => text.text).Where(text => text != ""))).ToArray();

        [Fact]
        public void AFreeSpinPaysItsCombinationAndThenTheFreeSpinIsGoneAndAPaidSpinTakesCrystals()
        {
            EnterTheSlots();
            // Starting values come from the server's slots data: jackpot, one free spin and the
            // last winner.
            Assert.Equal("1234.5", Text(Machine + "jackpotValue"));
            Assert.Equal("Free spins: 1", Text(Machine + "freeSpinsLabel"));
            Assert.Equal("smith", Text(Machine + "lastJackpotGroup/lastJackpotWinnerNick"));

            Command($"click {Spin}");
            RunUntil(() => Text(Machine + "descriptionTextLabel") == "A winning spin!", 20);
            RunUntil(() => Text("UI/regularContainer/DropAlertWindow(Clone)/_bindings/title") == "You won!");
            Assert.Equal("1", Text("UI/regularContainer/DropAlertWindow(Clone)/_bindings/moneyContent/MoneyItem(Clone)/valueLabel"));
            // The win shows in the coins, now 11500.
            Assert.Equal(11500, Coins());
            RunUntil(() => Text(Machine + "freeSpinsLabel") == "Next free spin in 1 hour 0 minutes 0 seconds");
            // The free count in the server's slots file drops to zero after the free spin.
            Assert.Equal("0", (string)XDocument.Load(Path.Combine(DataDir, "slots", "hero.xml")).Root.Attribute("free_count"));

            // The paid spin (the second button) costs 2 crystals and this time loses.
            RunUntil(() => EngineLoop.FindPath(Spin).GetComponent<Button>().interactable);
            // The second spin button is renamed so the click command can reach it by path.
            EngineLoop.FindPath(Machine + "buttonsGroup").transform.GetChild(1).name = "paid";
            Command($"click {Machine}buttonsGroup/paid");
            RunUntil(() => Text(Machine + "descriptionTextLabel") == "No luck this time.", 20);
            // 12.5 crystals less the 2 the paid spin costs leaves 10.5.
            Assert.Equal(10.5m, Crystals());
            // The paid spin adds to the jackpot, which rises from 1234.5 to 1234.7.
            RunUntil(() => Text(Machine + "jackpotValue") == "1234.7");
        }

        [Fact]
        public void APaidSpinThePlayerCannotPayForIsRefusedAndTheSpinButtonsWorkAgain()
        {
            // The player's crystals drop from 12.5 to 1 before start, so the 2-crystal spin cannot
            // be paid.
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("<user_money_real>12.5", "<user_money_real>1"));
            EnterTheSlots();
            EngineLoop.FindPath(Machine + "buttonsGroup").transform.GetChild(1).name = "paid";
            Command($"click {Machine}buttonsGroup/paid");
            RunUntil(() => Said("You do not have enough money."));
            Assert.True(EngineLoop.FindPath(Spin).GetComponent<Button>().interactable);
        }

        [Fact]
        public void TheCombinationsAndTheDailyBonusLoadWhenTheirTabsShow()
        {
            EnterTheSlots();
            // The bonus list must not be requested before its tab is opened.
            Assert.False(Requested("xml/slotsxml.php?t=bonus"));
            Command($"click {Slots}dailyBonusTab");
            RunUntil(() => Rows("bonus/bonusContent").Length == 3);
            // Past, today and upcoming days: coins, crystals and an item.
            Assert.Equal(new[] { "1 day 50", "Today 1", "3 day Healing potion" }, Rows("bonus/bonusContent"));
            Assert.Equal("Daily bonus", Text(Slots + "commonContainer/bonus/bonusTitleText"));

            Command($"click {Slots}comboTab");
            RunUntil(() => Rows("combo/comboContent").Length == 3);
            // The combination rows show their payouts, the first being the jackpot.
            Assert.Equal(new[] { "JACKPOT", "5", "1" }, Rows("combo/comboContent"));
        }
    }
}
