/*
 * Tests the group raid window by editing data files before the program starts. Open inserts a
 * group_init parameter into the player's main data, and HerosGroup rewrites groups.xml so that
 * hero leads a group with smith in it, with a given state and ready flags. Both edit files in
 * place, so HerosGroup must run before Open, whose StartProgram reads the files. Checks compare
 * the engine's text dump and the groups file, which records joins, group states and readiness.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.GroupRaids
{
    /// <summary>The group raids' window, opened when the game model's group_init is set.</summary>
    public class GroupRaidsTests : LoginTest
    {
        private const string Window = "UI/regularContainer/GroupRaidMainWindow(Clone)/";
        private const string Group = Window + "_groupContent/group(Clone)/";

        private string GroupsFile => Path.Combine(DataDir, "groupraids", "groups.xml");

        /// <summary>
        /// Matches text in the engine dump; the two spaces between a path and its quoted text are
        /// part of the pattern every call here uses.
        /// </summary>
        private static bool Shows(string text) => EngineLoop.Dump().Contains(text);

        /// <summary>
        /// False both when the object is missing and when it is inactive in the hierarchy.
        /// </summary>
        private static bool Active(string path) => EngineLoop.FindPath(path)?.activeInHierarchy == true;

        /// <summary>Hero leads a group of hero and smith in the given state, answered as given.</summary>
        private void HerosGroup(string state, string heroReady, string smithReady) => File.WriteAllText(GroupsFile, File.ReadAllText(GroupsFile)
            .Replace("id=\"1\" state_id=\"0\"", $"id=\"1\" state_id=\"{state}\"").Replace("creator=\"1013\"", "creator=\"1001\"")
            .Replace("<nick>smith</nick></user>", $"<nick>smith</nick></user><user id=\"1001\" online=\"1\" ready=\"{heroReady}\" level=\"5\"><nick>hero</nick></user>")
            .Replace("ready=\"0\" level=\"3\"", $"ready=\"{smithReady}\" level=\"3\""));

        /// <summary>Signs in with group_init set in the player's main data: the window opens with the raid and its groups.</summary>
        private void Open(string login)
        {
            var file = Path.Combine(DataDir, "players", login + ".xml");
            // Inserts the parameter straight after the opening fv tag of the player's file.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<fv>", "<fv><param><name>group_init</name><value>1</value></param>"));
            StartProgram();
            SignIn(login, login + "123");
            // Waits until both the raid name and smith's group are shown, so clicks on the group's
            // buttons find them.
            RunUntil(() => Shows(Window + "_raidName  \"The Sunken Crypt\"") && Shows(Group + "_groupName  \"smith's group\""));
        }

        [Fact]
        public void WithoutGroupInitTheWindowStaysClosed()
        {
            StartAndSignIn();
            // Fifty frames of 0.02 s give the window a simulated second to open, if it were going
            // to.
            for (var frame = 0; frame < 50; frame++) EngineLoop.Frame(0.02f);
            Assert.False(Active(Window.TrimEnd('/')));
        }

        [Fact]
        public void APlayerJoinsAGroupAndLeavesIt()
        {
            Open("hero");
            // The raid's busy count reads 0/2 before any group starts; after the leader starts a
            // group it reads 1/2.
            Assert.Contains(Window + "_raidBusyCount  \"0/2\"", EngineLoop.Dump());
            Command($"click {Group}_joinButton");
            RunUntil(() => Shows(Group + "_playerContent/player(Clone)/_name  \"hero\""));
            Assert.Contains("<nick>hero</nick>", File.ReadAllText(GroupsFile));
            // Once hero has joined, the group no longer offers the join button.
            Assert.False(Active(Group + "_joinButton"));
            Command($"click {Group}_exitButton");
            // Hero's name must be gone from every row, not only from this group.
            RunUntil(() => !Shows("_name  \"hero\""));
            Assert.DoesNotContain("<nick>hero</nick>", File.ReadAllText(GroupsFile));
        }

        [Fact]
        public void ALeaderCreatesAGroupChecksReadinessAndGoes()
        {
            Open("hero");
            Command($"click {Window}_createRaidButton");
            const string extra = "UI/regularContainer/GroupRaidExtraWindow(Clone)/";
            RunUntil(() => Shows(extra + "_createGroupView/_startedGroupsCount  \"0/2\""));
            Command($"click {extra}_createGroupView/_createCloseGroupButton");
            RunUntil(() => !Active(extra.TrimEnd('/')) && Shows("_groupName  \"hero's group\""));
            // The closed group is stored with hero's id 1001 as creator and marked invisible.
            Assert.Contains("creator=\"1001\" invisible=\"1\"", File.ReadAllText(GroupsFile));
            // Of the two groups, only the player's own offers its leader the check and the start.
            const string mine = Group;
            // Group is used here for the player's own group.
            Command($"click {mine}_startReadyCheckButton");
            RunUntil(() => Active(mine + "_startRaidButton"));
            Command($"click {mine}_startRaidButton");
            // Starting the raid moves the group to state 3 in the file.
            RunUntil(() => File.ReadAllText(GroupsFile).Contains("state_id=\"3\""));
            RunUntil(() => Shows(Window + "_raidBusyCount  \"1/2\""));
        }

        [Fact]
        public void AMemberConfirmsAndMayNotCloseTheWindowThen()
        {
            // State 2, with hero's ready flag at 1 and smith's at 0.
            HerosGroup("2", "1", "0");
            Open("smith");
            Command($"click {Group}_confirmButton");
            // Smith's user entry is the one with level 3, so this is his ready flag turning to 1.
            RunUntil(() => File.ReadAllText(GroupsFile).Contains("ready=\"1\" level=\"3\""));
            RunUntil(() => !Active(Window + "_closeButton"));
            // Neither the hidden close button nor Escape closes the window, and the confirmed
            // status shows on the member row.
            Command("key Escape");
            RunUntil(() => Active(Group + "_playerContent/player(Clone)/_acceptedStatus"));
            Assert.True(Active(Window.TrimEnd('/')));
        }

        [Fact]
        public void TheLeaderMayNotGoBeforeAllAreReadyCancelsTheCheckAndKicksAMember()
        {
            HerosGroup("2", "1", "0");
            Open("hero");
            Command($"click {Group}_startRaidButton");
            // The start is refused while smith is not ready, and the group stays in state 2.
            RunUntil(() => Message("Not every member is ready."));
            Assert.Contains("state_id=\"2\"", File.ReadAllText(GroupsFile));
            Command($"click {Group}_cancelButton");
            // Cancelling returns the group to state 0 and offers the ready check again.
            RunUntil(() => File.ReadAllText(GroupsFile).Contains("state_id=\"0\"") && Active(Group + "_startReadyCheckButton"));
            // Clicking the member row's _inviteButton as leader removes smith from the file and
            // from the screen.
            Command($"click {Group}_playerContent/player(Clone)/_inviteButton");
            RunUntil(() => !File.ReadAllText(GroupsFile).Contains("<nick>smith</nick>") && !Shows("_name  \"smith\""));
        }
    }
}
