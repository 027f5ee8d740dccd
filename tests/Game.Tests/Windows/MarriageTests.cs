/*
 * Drives the marriage window in the running program: a player signs in and publishes a Marriage
 * context-menu action aimed at another player, then the window is operated by UI paths. The
 * proposal is checked both in the UI messages and in the server's data files under DataDir, which
 * show the ring removed and the proposal stored.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Start;
using UnityEngine.Engine;
using VelroLix.Chat;
using Xunit;

namespace Game.Tests.Windows
{
    /// <summary>The marriage window, opened by the Marriage action of a player's chat context menu.</summary>
    public class MarriageTests : LoginTest
    {
        /// <summary>
        /// Path prefix of the window's controls in the engine's scene dump.
        /// </summary>
        private const string Window = "UI/regularContainer/Marriage(Clone)/instance/bindings/visualRoot/";

        /// <summary>
        /// The password is always the login with "123" appended, as in "hero123"; the action names
        /// the target by nick and id.
        /// </summary>
        private void ChooseMarriageFor(string login, string nick, int id)
        {
            StartAndSignIn(login, login + "123");
            Boot.ChatValues.MenuActions.Publish(new ContextMenuAction(ContextMenuActionType.Marriage, new User(nick, id), 0, 0, 0, 0));
        }

        [Fact]
        public void AProposalIsMadeWithTheChosenRingWhichTheServerTakes()
        {
            ChooseMarriageFor("hero", "smith", 1013);
            // Waiting for the target's nick in the first field shows the window has loaded its
            // data.
            RunUntil(() => EngineLoop.Dump().Contains(Window + "nickname1Field  \"smith\""));
            // Before any choice the dropdown header shows the silver ring.
            Assert.Contains(Window + "itemAndTextDropdown/headerItem/text  \"Silver ring\"", EngineLoop.Dump());
            Command($"click {Window}itemAndTextDropdown/toggleButton");
            Command($"click {Window}itemAndTextDropdown/listRoot/itemsContainer/ring(Clone)/button");
            Command($"type {Window}nickname2InputField newbie");
            Command($"type {Window}wishField Long and happy");
            Command($"click {Window}commitButton");
            RunUntil(() => Message("The proposal of smith and newbie is made."));
            Assert.Null(EngineLoop.FindPath(Window + "commitButton"));
            // The ring with item id 106 must be gone from the proposer's item file once the
            // proposal is made.
            Assert.DoesNotContain("<item id=\"106\"", File.ReadAllText(Path.Combine(DataDir, "items", "hero.xml")));
            Assert.Contains("<proposal nick=\"smith\" name=\"newbie\" wish=\"Long and happy\" />", File.ReadAllText(Path.Combine(DataDir, "marriage", "hero.xml")));
        }

        [Fact]
        public void WithoutARingTheWindowClosesWithANotice()
        {
            // smith has no ring, so the window is expected to close right after the notice.
            ChooseMarriageFor("smith", "hero", 1001);
            RunUntil(() => Message("You have no ring to propose with."));
            Assert.Null(EngineLoop.FindPath("UI/regularContainer/Marriage(Clone)"));
        }
    }
}
