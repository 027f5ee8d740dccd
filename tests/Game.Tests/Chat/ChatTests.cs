/*
 * Checks the chat's models and the server traffic they cause, with no clicks on views. SignedIn
 * starts the program, signs in as hero and waits until the common users, the chat actions and the
 * clans have loaded into the shared chat values. The tests then publish menu actions or JS actions
 * on those values, or call the bug reporter, and check the values, the server's recorded requests
 * and the files under DataDir. The last test also types into the bug report window and submits it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.Interfaces.HotSwap;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Start;
using UniRx;
using UnityEngine;
using UnityEngine.Engine;
using VelroLix;
using VelroLix.Chat;
using VelroLix.Markup;
using Xunit;

namespace Game.Tests.Chat
{
    /// <summary>
    /// The chat's part of the program (007) against the game server stand-in: signed in as hero, the chat panel
    /// comes up and its models poll the stand-in's chat scripts.
    /// </summary>
    public class ChatTests : LoginTest
    {
        /// <summary>
        /// Set by SignedIn, so each test has to call it before touching values.
        /// </summary>
        private Start.Scenes.ChatScene.Values values;

        private void SignedIn()
        {
            StartProgram();
            SignIn("hero", "hero123");
            values = Boot.ChatValues;
            // All three are loaded by separate requests; until they have all arrived, lists or
            // menus may be empty.
            RunUntil(() => values.CommonUsers.Value.Count > 0 && values.ChatActs.Value != null && values.Clans.Value != null);
        }

        private static string[] Nicks(global::VelroLix.ChatUserListReactiveCollectionValue list) => list.Value.Select(u => u.Nick).ToArray();

        [Fact]
        public void ThePlayersListsAndTheMenusActionsComeFromTheServer()
        {
            SignedIn();
            Assert.Equal(new[] { "hero", "newbie", "Gorm" }, Nicks(values.CommonUsers));
            Assert.Empty(values.FriendsUsers.Value);
            Assert.Equal("Iron Beards", values.Clans.Value[7]);
            Assert.Equal("Knight", values.HumanRanks.Value[2]);
            Assert.Equal("Master", values.GnomeRanks.Value[2]);
            Assert.Equal(new[] { "info_new_window", "incr_inv", "tradeinv", "clninv", "clndism", "relationshipinv" }, values.ChatActs.Value.Action.Select(a => a.Code));
            Assert.True(Requested("xml/chatlist.php?list=3"));
        }

        [Fact]
        public void AMenuActionTheServerRefusesIsToldInTheChat()
        {
            SignedIn();
            var gorm = values.CommonUsers.Value.First(u => u.Nick == "Gorm");
            // Gorm is not on the ignore list, so the server refuses; its refusal arrives as a
            // system message and the black list stays empty.
            values.MenuActions.Publish(new ContextMenuAction(ContextMenuActionType.removeFromIgnore, gorm, 0, 0, 0, 0));
            RunUntil(() => values.SystemMessages.Value.Any(m => m.Text == "Gorm is not on the list."));
            Assert.Empty(values.BlackListUsers.Value);
        }

        [Fact]
        public void AReloadFrameJsActionHotSwapsOnceAndRechecksTheGameState()
        {
            SignedIn();
            var swaps = 0;
            Ask<IHotSwap>().OnHotSwap += () => swaps++;
            var mainLoads = Server.Requests.Count(r => r.Query.GetValueOrDefault("flName") == "main");
            // One event carries two reloadFrame commands after another command, yet only one hot
            // swap happens.
            values.JsActions.Publish(new JsActionMarkupEvent(new List<string> { "backpack.reload", "reloadFrame", "reloadFrame" }));
            // Checked right after Publish: the swap happens synchronously within the dispatch.
            Assert.Equal(1, swaps);
            // The game state check after the swap shows up as a new request whose flName is main.
            RunUntil(() => Server.Requests.Count(r => r.Query.GetValueOrDefault("flName") == "main") > mainLoads);
            values.JsActions.Publish(new JsActionMarkupEvent(new List<string> { "reloadobjects" }));
            // A later event with a different command does not swap again.
            Assert.Equal(1, swaps);
        }

        [Fact]
        public void ASilentBugReportIsPostedWithItsSubjectAndLogs()
        {
            SignedIn();
            Ask<IBugReporter>().SendSilentBugReport("Failed to parse", "Parameter: OpenUrl:a:b", false);
            RunUntil(() => Server.Requests.Any(r => r.Path == "bugreport.php"));
            var report = Server.Requests.Last(r => r.Path == "bugreport.php");
            // Only the end of the subject is fixed; whatever comes before the colon is not
            // checked.
            Assert.EndsWith(": Failed to parse", report.Form["subject"]);
            Assert.Contains("Parameter: OpenUrl:a:b", report.Form["message"]);
            // Besides the post, the report is also written to bugreports.txt in DataDir.
            Assert.Contains("Failed to parse", File.ReadAllText(Path.Combine(DataDir, "bugreports.txt")));
        }

        [Fact]
        public void AnErrorPostsTheReportWindowsReportWithScreenshotAndLogsAndThePlayerCanSendHisWords()
        {
            SignedIn();
            // Logging an exception through Unity's Debug is enough to post a report, without any
            // call to the reporter.
            Debug.LogException(new System.InvalidOperationException("The bridge fell"));
            RunUntil(() => Server.Requests.Any(r => r.Path == "bugreport.php"));
            var report = Server.Requests.Last(r => r.Path == "bugreport.php");
            Assert.EndsWith("Exception: System.InvalidOperationException: The bridge fell", report.Form["subject"]);
            Assert.Contains("<b>Error:</b><br/>System.InvalidOperationException: The bridge fell", report.Form["message"]);
            // The attachment holds the log, which includes the main data loading line.
            Assert.Contains("Main data loaded for MainObject", report.Form["attachments[]"]);
            var screenshot = EngineLoop.FindPath("BugReportView/_screenshoot").GetComponent<UnityEngine.UI.Image>().sprite.texture;
            // The screenshot in the report window is taken at the screen's full size.
            Assert.Equal((Screen.width, Screen.height), (screenshot.width, screenshot.height));

            Command("type BugReportView/_messageInputField It broke when I crossed.");
            Command("click BugReportView/_submitButton");
            // The submit button posts a second report that carries the player's message.
            RunUntil(() => Server.Requests.Count(r => r.Path == "bugreport.php") == 2);
            Assert.Contains("<b>User message:</b><br/>It broke when I crossed.", Server.Requests.Last(r => r.Path == "bugreport.php").Form["message"]);
        }
    }
}
