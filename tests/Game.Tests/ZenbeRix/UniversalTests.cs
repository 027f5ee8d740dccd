/*
 * Tests the ZenbeRix helpers in the running program. Shortcuts must keep services registered
 * before the program starts, answer each public service the same as the registry does, and hold an
 * answer once found. LoadingUtils must get and post the main host's XML with the session, pass a
 * failed script's error to the caller, and send the exit request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.AbilobuffInfo.Abstractions;
using Prividex.Code.Modules.UI.Clans.Abstractions;
using Start;
using Xunit;
using ZenbeRix.Common.Universal;

namespace Game.Tests.ZenbeRix
{
    public class UniversalTests : LoginTest
    {
        [Fact]
        public void ShortcutsKeepsWhatRegistersBeforeItWakesAndAnswersEachServiceFromTheRegistry()
        {
            // Registered before StartProgram, so the early registration must survive the program's
            // start.
            var early = Fake<IClans>.Of();
            Shortcuts.Register(early);
            StartProgram();
            Assert.Same(early, Ask<IClans>());
            var late = Fake<IAbilobuffInfo>.Of();
            Shortcuts.Register(late);
            // Registered after start, the service is still reached through Shortcuts.
            Assert.Same(late, Shortcuts.AbilobuffInfo);

            var ask = typeof(com.rensavik.Unity.Convergence.Convergence).GetMethod("Ask");
            // Compares each public static property of Shortcuts, skipping those of a generic type,
            // with the registry's Ask for that property's type, called through reflection.
            foreach (var property in typeof(Shortcuts).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => !p.PropertyType.IsGenericType))
                Assert.Same(ask.MakeGenericMethod(property.PropertyType).Invoke(Boot.Registry, null), property.GetValue(null));
            // These services must all be present once the program has started.
            Assert.All(new object[] { Shortcuts.UIManager, Shortcuts.Localization, Shortcuts.MessageDisplay, Shortcuts.MainHost,
                Shortcuts.StaticHost, Shortcuts.XmlLoader, Shortcuts.TexturesFactory, Shortcuts.Pool, Shortcuts.GlobalPreloader,
                Shortcuts.GameStateChangeNotifier, Shortcuts.GameModelProvider, Shortcuts.GameStateChangeChecker, Shortcuts.MouseCursorController,
                Shortcuts.YesNoWindow, Shortcuts.PurchaseUIMediator, Shortcuts.PurchaseController, Shortcuts.Tweener, Shortcuts.BugReporter }, Assert.NotNull);

            // An answer is kept once found.
            Shortcuts.UnRegister(late);
            // The registry no longer answers for the service after UnRegister.
            Assert.Null(Ask<IAbilobuffInfo>());
            Assert.Same(late, Shortcuts.AbilobuffInfo);
        }

        [Fact]
        public void LoadingUtilsGetsAndPostsTheMainHostsXmlWithTheSessionAndHandsOnErrors()
        {
            StartAndSignIn();
            GameModelRoot got = null, posted = null;
            ErrorRoot exit = null;
            string error = null;
            // The same main script is fetched with GET and with POST, and both answers must show
            // the MainObject state.
            LoadingUtils.Get<GameModelRoot>("game_unity.php?mode=xml&flName=main", data => got = data);
            LoadingUtils.Post<GameModelRoot>("game_unity.php?mode=xml&flName=main", new Dictionary<string, string> { ["v"] = "2" }, data => posted = data);
            // With shouldRepeat off, a missing script's 404 goes straight to the error callback.
            LoadingUtils.Get<ErrorRoot>("xml/no_such_script.php", _ => { }, e => error = e, shouldRepeat: false);
            LoadingUtils.SendExit<ErrorRoot>(data => exit = data);
            RunUntil(() => got != null && posted != null && error != null && exit != null);

            Assert.Equal(("MainObject", "MainObject"), (got.State, posted.State));
            // The exit link is kept URL-encoded; decoded it is "exit.php?mode=xml", the request
            // SendExit must make.
            Assert.Equal("exit.php%3Fmode%3Dxml", got.LeftFrame.Fv.Params.Single(p => p.Name == "ExitLnk").Value);
            Assert.Contains("404", error);
            Assert.False(exit.HasError);
            Assert.True(Requested("exit.php?mode=xml"));
        }
    }
}
