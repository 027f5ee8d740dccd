/*
 * Tests the clan panel of the running program. Each test signs in as a clan head or a member,
 * opens the panel from the HUD's clans button and clicks through its tabs. Results are read either
 * from EngineLoop.Dump() or from the clan's XML file under DataDir. In the dump, a line gives an
 * object's path, two spaces and its text in quotes. OpenRoster is the shared start for the roster
 * tests. ChooseFromTheMenu instead publishes a context-menu action on the chat values, which opens
 * the clan actions window directly. Two tests make the server refuse an action, to check that its
 * error message is shown.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.PlayerData;
using Start;
using UnityEngine.Engine;
using VelroLix.Chat;
using Xunit;

namespace Game.Tests.Clans
{
    /// <summary>The clan panel, opened by the HUD's clans button.</summary>
    public class ClansTests : LoginTest
    {
        /// <summary>
        /// Ends in a slash so that child paths can be appended to it directly.
        /// </summary>
        private const string Panel = "UI/regularContainer/Clans(Clone)/";
        /// <summary>
        /// Path to a member row clone within a grade group; the dialogs that follow name archer, so
        /// in the head's roster this path reaches archer's row.
        /// </summary>
        private const string Member = Panel + "roster/memberGradesContainer/grade(Clone)/memberBarsContainer/member(Clone)/";
        private const string Dialog = "UI/overlayContainer/YesNoWindow(Clone)/";

        /// <summary>
        /// The file is read afresh on each use, so an assert sees what the server wrote after the
        /// action.
        /// </summary>
        private string ClanFile => File.ReadAllText(Path.Combine(DataDir, "clans", "7.xml"));

        /// <summary>
        /// Plain substring search over the whole dump, so a path alone, or quoted text alone, also
        /// counts as a match.
        /// </summary>
        private static bool Shows(string line) => EngineLoop.Dump().Contains(line);

        /// <summary>Signs in, opens the player's clan and its roster.</summary>
        private void OpenRoster(string login)
        {
            StartProgram();
            SignIn(login, login + "123");
            // Clicking before the player model is populated, the main square is reached and the
            // HUD button exists would find nothing to click.
            RunUntil(() => Ask<ICurrentPlayerModelProvider>().GetPlayerModel().IsPopulated
                && Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare && EngineLoop.FindPath("HUD/Frame/clansButton") != null);
            Command("click HUD/Frame/clansButton");
            // The panel opens on its info tab, so the clan's title shows first.
            RunUntil(() => Shows(Panel + "info/titleField  \"Iron Hammers\""));
            Assert.Contains(Panel + "info/descriptionField  \"Smiths and shield-bearers of the main square.\"", EngineLoop.Dump());
            Command($"click {Panel}tabs/rosterTab");
            // Smith's row appears only once the roster has loaded; both roster logins see it.
            RunUntil(() => Shows("nicknameField  \"smith [3]\""));
        }

        [Fact]
        public void ThePanelShowsTheClanAndItsMembersByGradeWithTheHeadsButtons()
        {
            OpenRoster("hero");
            var dump = EngineLoop.Dump();
            // The dump lists objects in scene order, so the index comparisons check that grade
            // headers and their members alternate: Head, hero, Officer, archer, Recruit.
            Assert.True(dump.IndexOf("\"Head\"") < dump.IndexOf("\"hero [5]\"") && dump.IndexOf("\"hero [5]\"") < dump.IndexOf("\"Officer\"")
                && dump.IndexOf("\"Officer\"") < dump.IndexOf("\"archer [4]\"") && dump.IndexOf("\"archer [4]\"") < dump.IndexOf("\"Recruit\""));
            // The head may dismiss and regrade the others, and has no button on his own row; nobody may quit.
            Assert.Equal(2, Count(dump, "kickButtonRoot/kickButton\n"));
            Assert.Equal(2, Count(dump, "changeGradeButtonRoot/changeGradeButton\n"));
            Assert.Equal(0, Count(dump, "quitButtonRoot/quitButton\n"));
        }

        /// <summary>
        /// Strips carriage returns and appends a newline so the last line also ends in one;
        /// splitting on a line that ends in \n counts the dump lines ending with it. For example,
        /// "a/kickButton\nb/kickButton" becomes "a/kickButton\nb/kickButton\n", which splits into 3
        /// pieces, giving 2, while kickButtonRoot lines do not match.
        /// </summary>
        private static int Count(string dump, string line) => (dump.Replace("\r", "") + "\n").Split(line).Length - 1;

        [Fact]
        public void TheHeadDismissesAMember()
        {
            OpenRoster("hero");
            // Opens the yes/no dialog; nothing is sent to the server until yes is pressed.
            Command($"click {Member}kickButtonRoot/kickButton");
            RunUntil(() => Shows(Dialog + "messageTextField  \"Dismiss archer from the clan?\""));
            Command($"click {Dialog}yesButton");
            // Waits both for the server's message and for the row to leave the roster.
            RunUntil(() => Message("The member is dismissed.") && !Shows("\"archer [4]\""));
            Assert.DoesNotContain("archer", ClanFile);
        }

        [Fact]
        public void AMemberDismissedMeanwhileShowsTheServersError()
        {
            OpenRoster("hero");
            // The roster on screen still shows archer, but the file now knows only bowman, so the
            // server no longer finds the member it is asked to dismiss.
            File.WriteAllText(Path.Combine(DataDir, "clans", "7.xml"), ClanFile.Replace("nick=\"archer\"", "nick=\"bowman\""));
            Command($"click {Member}kickButtonRoot/kickButton");
            RunUntil(() => Shows(Dialog + "yesButton"));
            Command($"click {Dialog}yesButton");
            RunUntil(() => Message("There is no such member."));
            // The refused dismissal leaves the rewritten file as it was.
            Assert.Contains("bowman", ClanFile);
        }

        [Fact]
        public void TheHeadChangesAMembersGradeToTheOneChosen()
        {
            OpenRoster("hero");
            Command($"click {Member}changeGradeButtonRoot/changeGradeButton");
            const string change = "UI/overlayContainer/ClanMemberGradeChange(Clone)/";
            RunUntil(() => Shows(change + "messageField  \"The new grade of archer:\""));
            // The member's own grade is not offered, and nothing is chosen at first.
            Assert.Contains("togglesContainer/grade(Clone)/labelField  \"Head\"", EngineLoop.Dump());
            Assert.DoesNotContain("labelField  \"Officer\"", EngineLoop.Dump().Split(change)[1]);
            Command($"click {change}yesButton");
            // Pressing yes with no grade chosen is answered with a message and sends nothing.
            RunUntil(() => Message("Select one grade."));
            // Clicks the first offered grade toggle.
            Command($"click {change}togglesContainer/grade(Clone)/toggle");
            Command($"click {change}yesButton");
            RunUntil(() => Message("The grade is changed."));
            // The file now holds archer with a new grade.
            Assert.Contains("nick=\"archer\" level=\"4\" grade=\"1\"", ClanFile);
        }

        [Fact]
        public void AMemberLeavesTheClan()
        {
            // Smith is a member, not the head, so his roster shows a quit button.
            OpenRoster("smith");
            Command($"click {Member}quitButtonRoot/quitButton");
            RunUntil(() => Shows(Dialog + "messageTextField  \"Leave the clan?\""));
            Command($"click {Dialog}yesButton");
            // The model's ClanId falls to 0 once the server confirms the leave.
            RunUntil(() => Ask<ICurrentPlayerModelProvider>().GetPlayerModel().ClanId == 0);
            Assert.DoesNotContain("smith", ClanFile);
        }

        [Fact]
        public void TheStatisticsListTheMembersWithTheTotalLastAndSortByAColumn()
        {
            OpenRoster("hero");
            Command($"click {Panel}tabs/statisticsTab");
            // Waits until the statistics values have loaded.
            RunUntil(() => Shows("value(Clone)/label  \"72\""));
            // Rows are ordered by name at first, and Total is the last row.
            Assert.Equal(new[] { "archer", "hero", "smith", "Total" }, Names());
            Assert.Contains(Panel + "statistics/resultsValuesContainer/value(Clone)/label  \"hero\"", EngineLoop.Dump());
            Command($"click {Panel}statistics/headerTitlesContainer/column(Clone)");
            // Clicking the first column header reorders the member rows while Total stays last.
            Assert.Equal(new[] { "smith", "hero", "archer", "Total" }, Names());
        }

        [Fact]
        public void TheClansListShowsThePlayersRaceAndItsMailButtonWritesToALeader()
        {
            StartProgram();
            SignIn("hero", "hero123");
            // Unlike OpenRoster, this does not wait for the player model before clicking.
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.MainSquare && EngineLoop.FindPath("HUD/Frame/clansButton") != null);
            Command("click HUD/Frame/clansButton");
            RunUntil(() => Shows(Panel + "info/titleField  \"Iron Hammers\""));
            Command($"click {Panel}tabs/listTab");
            const string bars = Panel + "list/clanListItemsContainer/clan(Clone)/";
            // With the default filter, the list shows only the clan of hero's own race.
            RunUntil(() => Shows(bars + "clanTitleField  \"Iron Hammers\"") && Shows(Panel + "list/foundCountField  \"Found: 1\""));
            Assert.Contains(bars + "clanLeaderField  \"Leader: hero [5]\"", EngineLoop.Dump());
            Assert.DoesNotContain("\"Deep Delvers\"", EngineLoop.Dump());
            // Hero is human: the dwarves' clans show once their filter is on too.
            Command($"click {Panel}list/dwarfFilterToggle");
            RunUntil(() => Shows(bars + "clanTitleField  \"Deep Delvers\"") && Shows("\"Found: 2\""));
            // The mail button opens a letter with the clan's leader already filled in as receiver.
            Command($"click {bars}mailButton");
            RunUntil(() => Shows("UI/regularContainer/MailMainWindow(Clone)/stage/writeLetter(Clone)/ReceiverName  input=\"hero\""));
        }

        /// <summary>Signs in as the head and picks a clan action from a player's chat context menu.</summary>
        private void ChooseFromTheMenu(ContextMenuActionType action, string nick, int id)
        {
            // Uses the base class's start and sign-in rather than OpenRoster, because no panel is
            // needed.
            StartAndSignIn();
            // Publishing the action has the same effect as choosing it from a player's chat menu,
            // without opening that menu.
            Boot.ChatValues.MenuActions.Publish(new ContextMenuAction(action, new User(nick, id), 0, 4, 17, 0));
            RunUntil(() => Shows("UI/overlayContainer/ClanActions(Clone)/bindings/nicknameTextField  \"" + nick + "\""));
            // Commit sends the chosen action for the nick the window shows.
            Command("click UI/overlayContainer/ClanActions(Clone)/bindings/commitButton");
        }

        [Fact]
        public void TheHeadInvitesAPlayerFromTheChatsMenu()
        {
            ChooseFromTheMenu(ContextMenuActionType.ClanPlayerInvite, "newbie", 1002);
            Assert.Contains("UI/overlayContainer/ClanActions(Clone)/bindings/inviteTitle  \"Invite to the clan:\"", EngineLoop.Dump());
            RunUntil(() => Message("newbie is invited to the clan."));
            // A successful invite is stored as an invite element in the clan file.
            Assert.Contains("<invite nick=\"newbie\" />", ClanFile);
        }

        [Fact]
        public void APlayerInAClanIsNotInvitedAndTheServersErrorShows()
        {
            // Smith already belongs to a clan, so the server refuses the invite.
            ChooseFromTheMenu(ContextMenuActionType.ClanPlayerInvite, "smith", 1013);
            RunUntil(() => Message("smith is in a clan already."));
            // No invite element is written at all.
            Assert.DoesNotContain("<invite ", ClanFile);
        }

        /// <summary>The first value of each statistics row, in order.</summary>
        private static string[] Names() => System.Array.ConvertAll(
            EngineLoop.FindPath(Panel + "statistics/entriesContainer").GetComponentsInChildren<Prividex.Code.Modules.UI.Clans.ClanStatistics.ClanStatisticsEntry>(),
            row => row.Values[0]);
    }
}
