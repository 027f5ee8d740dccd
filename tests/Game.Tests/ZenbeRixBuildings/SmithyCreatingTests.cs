/*
 * Drives the smithy's item creation through its data provider, taken from the running program once
 * the hero has signed in and reached the main square, and reads each asynchronous reply through
 * Answer. The test loads the slot and level lists, the stats and price for one choice, and checks
 * that a title is rejected. It then pays for an item, which shows in the backpack with 7.5
 * crystals left, and has a dearer second level refused.
 */
using System.Linq;
using Game.Tests.Economy;
using Prividex.Code.Common.EnumsAndConstants;
using Xunit;
using ZenbeRix.Smithy.Creating.Scripts;

namespace Game.Tests.ZenbeRixBuildings
{
    /// <summary>
    /// The smithy's item creation (004's Smithy/Creating): its data provider, which the program creates and registers
    /// (its view is not among the parts), asked as that view would.
    /// </summary>
    public class SmithyCreatingTests : EconomyTest
    {
        /// <summary>
        /// Turns a callback request into its reply: the callback stores its argument in a local,
        /// and RunUntil waits until that local is no longer null, so a null reply would never end
        /// the wait.
        /// </summary>
        private T Answer<T>(System.Action<System.Action<T>> request) where T : class
        {
            T answer = null;
            request(a => answer = a);
            RunUntil(() => answer != null);
            return answer;
        }

        [Fact]
        public void AnItemIsMadeForItsPriceInCrystalsWithATitleThatPassesTheCheck()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare);
            var creating = Ask<CreatingDataProvider>();

            var info = Answer<CreatingXmlStructures.CreatingInfoRoot>(creating.LoadCreatingInfo);
            Assert.Equal(new[] { "Sword", "Shield" }, info.Slots.Select(slot => slot.Title));
            Assert.Equal(new[] { 5, 10 }, info.Levels.Select(level => level.Lvl));
            var stats = Answer<CreatingXmlStructures.CreatingDataRoot>(handler => creating.LoadCreatingData(1, 1, 1, "-1", handler));
            Assert.Equal(new[] { "Strength", "Agility" }, stats.Stats.Stat.Select(stat => stat.Title));
            Assert.Equal(5f, stats.Price);
            Assert.Equal("The title is not allowed.", Answer<System.Xml.Linq.XElement>(handler => creating.CheckItemTitle("Badword blade", "", handler)).Attribute("error").Value);

            // The fourth argument matches the price of 5 that the data load reported, and error
            // "0" marks success.
            var made = Answer<System.Xml.Linq.XElement>(handler => creating.Pay(1, 1, 1, 5, 0, 0, "1:5", "1", "Hero blade", "Sharp", "-1", -1, false, new long[0], handler));
            Assert.Equal("0", made.Attribute("error").Value);
            Assert.Contains("Hero blade x1", Backpack());
            Assert.Equal(7.5m, (decimal)Player().Element("user_money_real"));

            // The second level costs more crystals than are left.
            Assert.Equal("You do not have enough money.", Answer<System.Xml.Linq.XElement>(handler =>
                creating.Pay(1, 1, 2, 20, 0, 0, "1:5", "1", "Big blade", "", "-1", -1, false, new long[0], handler)).Attribute("error").Value);
            // The refused payment must add nothing to the backpack.
            Assert.DoesNotContain("Big blade x1", Backpack());
        }
    }
}
